/*
 * Checks four small widgets. The tab selector gives its chosen button fixed background and text
 * colours, the name input shows one message per state and lets submit through only in state 0, a
 * slider label mirrors its slider's value, and a list view parents given rows under its content
 * and removes them. The buttons are built with an Image and a child Text, the parts these widgets
 * colour.
 */
using nl.SOLLETIX.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Library
{
    public class WidgetTests : TestBase
    {
        /// <summary>
        /// The label is a child, so GetComponentInChildren on the button finds it.
        /// </summary>
        static Button Button(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<Image>();
            var label = new GameObject("Text").AddComponent<Text>();
            label.transform.SetParent(go.transform, false);
            return go.AddComponent<Button>();
        }

        [Fact]
        public void ButtonSelectionColoursTheActiveButtonAndItsText()
        {
            var buttons = new[] { Button("Local"), Button("Community"), Button("Saved") };
            var tabs = new GameObject("Tabs").AddComponent<ButtonSelection>().Set("buttons", buttons);

            // Only index 1 gets the selected colours, and the text of every other button is black.
            tabs.ChangeState(1);
            Assert.Equal(1, tabs.State);
            Assert.Equal((Color)new Color32(49, 38, 66, 255), buttons[1].GetComponent<Image>().color);
            Assert.Equal((Color)new Color32(103, 213, 240, 255), buttons[1].GetComponentInChildren<Text>().color);
            Assert.Equal(Color.black, buttons[0].GetComponentInChildren<Text>().color);

            // State 3 is past the last of the three buttons, so none is selected and button 1 goes
            // back to a white background with black text. The state is still stored as 3.
            tabs.ChangeState(3);
            Assert.Equal(3, tabs.State);
            Assert.Equal(Color.white, buttons[1].GetComponent<Image>().color);
            Assert.Equal(Color.black, buttons[1].GetComponentInChildren<Text>().color);
        }

        [Fact]
        public void NameInputShowsTheStatesMessageAndSubmitsOnlyWhenIdle()
        {
            var messages = new[] { new GameObject("Hint").transform, new GameObject("Invalid").transform, new GameObject("Done").transform };
            var input = new GameObject("Name").AddComponent<NameInput>().Set("tf_Messages", messages);
            input.btn_Submit = Button("Submit");

            // For each state, message i is active only when i equals the state, and submit is
            // interactable only when the state is 0.
            foreach (int state in new[] { 1, 2, 0 })
            {
                input.State = state;
                for (int i = 0; i < messages.Length; i++) Assert.Equal(i == state, messages[i].gameObject.activeSelf);
                Assert.Equal(state == 0, input.btn_Submit.interactable);
            }
        }

        [Fact]
        public void SliderTextFollowsTheSliderAndListViewFillsAndClears()
        {
            var slider = new GameObject("Volume").AddComponent<Slider>();
            slider.maxValue = 10;
            slider.value = 3;
            Text label;
            using (Engine.Building())
            {
                // Built so its slider is set before Awake, and it shows the value at once with no
                // frame stepped.
                label = new GameObject("Label").AddComponent<SliderText>().Set("sldr_Target", slider).GetComponent<Text>();
            }
            Assert.Equal("3", label.text);
            // The label changes on the same line that sets the value, so it follows the slider's
            // change event and does not poll.
            slider.value = 7;
            Assert.Equal("7", label.text);

            var content = new GameObject("Content").transform;
            var list = new GameObject("List").AddComponent<ListView>().Set("tf_Content", content);
            list.PopulateView(new[] { new GameObject("Row 1"), new GameObject("Row 2") });
            Assert.Equal(2, content.childCount);
            Assert.Equal("Row 2", content.GetChild(1).name);
            list.ClearView();
            // A frame is stepped before counting, so the removal need not take effect at once.
            Engine.Step();
            Assert.Equal(0, content.childCount);
        }
    }
}
