/*
 * Scene component that pairs one ConsoleItem with the Text label and Button assigned to show it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleItemView : MonoBehaviour
{
    public ConsoleItem item;
    public Text label;
    public Button button;
}
