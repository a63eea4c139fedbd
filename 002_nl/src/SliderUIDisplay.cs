/*
 * Labels a slider with the level editor grid's width or height and keeps a child Text in sync with
 * the slider value through a change listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderUIDisplay : MonoBehaviour
{
    private Slider slider;
    private Text text;

    [SerializeField]
    private bool isWidthSlider = true;

    private string headerText
    {
        get { return isWidthSlider ? "Width : " : "Height : ";  }
    }

    // Start is called before the first frame update
    private void Start()
    {
        slider = GetComponent<Slider>();
        text = GetComponentInChildren<Text>();

        // Without both components the script removes itself, so UpdateText never runs against a
        // null Text.
        if (text == null || slider == null)
        {
            Debug.LogError("Components are missing");
            Destroy(GetComponent<SliderUIDisplay>());
            return;
        }

        slider.onValueChanged.AddListener((float sliderValue) =>
        {
            UpdateText(sliderValue);
        });

        slider.value = (isWidthSlider ? nl.SOLLETIX.FlippedOut.LevelEditing.LevelEditor.Instance.Grid.Width : nl.SOLLETIX.FlippedOut.LevelEditing.LevelEditor.Instance.Grid.Height);
        // Called explicitly because assigning the value the slider already holds raises no change
        // event, which would leave the label empty.
        UpdateText(isWidthSlider ? FindObjectOfType<nl.SOLLETIX.FlippedOut.LevelEditing.LevelEditor>().Grid.Width : FindObjectOfType<nl.SOLLETIX.FlippedOut.LevelEditing.LevelEditor>().Grid.Height);
    }

    private void UpdateText(float sliderValue)
    {
        // Example: a width of 12 shows "Width : 12 blocks".
        text.text = headerText + sliderValue + " blocks"; 
    }
}
