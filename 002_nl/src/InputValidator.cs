/*
 * Blocks a fixed set of characters from the InputField on the same object by hooking its
 * per-character validation, so any listed character is dropped as it is typed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class InputValidator : MonoBehaviour
{
    [SerializeField] private char[] invalidCharacters = new char[] { '$', '/', '\\', '?', '#', '*', ',', '%', ';', '"', '\'', '^', '{', '}', '|', '~' };
    private List<char> charList;
    private InputField mainInputField;

    public void Awake()
    {
        mainInputField = GetComponent<InputField>();
        mainInputField.onValidateInput += delegate (string input, int charIndex, char addedChar) { return Validate(addedChar); };
        charList = invalidCharacters.ToList();
    }

    private char Validate(char charToValidate)
    {
        if (charList.Contains(charToValidate))
        {
            // Returning the null character makes the InputField discard the typed character
            // instead of inserting it.
            return '\0';
        }
        return charToValidate;
    }
}
