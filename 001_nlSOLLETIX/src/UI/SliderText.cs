/*
 * Mirrors a slider's value into the Text on the same object. Awake copies the current value, then
 * a listener added there rewrites the text on each change using the default float ToString.
 */
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.UI
{
    /// <summary>
    /// Slider text, scales a text field.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class SliderText : MonoBehaviour
    {
        [SerializeField]
        private Slider sldr_Target;

        private Text txt_Target;

        private void Awake()
        {
            txt_Target = GetComponent<Text>();

            txt_Target.text = sldr_Target.value.ToString();

            sldr_Target.onValueChanged.AddListener(delegate (float value)
            {
                txt_Target.text = value.ToString();
            });
        }
    }
}
