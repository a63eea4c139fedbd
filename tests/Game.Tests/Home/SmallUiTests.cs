/*
 * Checks small animation and display pieces by sampling positions, scales and texts after fixed
 * frame counts. The chosen home button zooms to 1.5 and fades while the others shrink to zero. The
 * flip animation is checked at its peak and its end. The editor's grid sliders show their value in
 * their labels. The level-name panel rises 200 units while its field has focus.
 */
using nl.SOLLETIX.FlippedOut.LevelEditing;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    /// <summary>The small UI parts the scenes hold: HomeUIAnimations (Home), SliderUIDisplay and AnimateSavePanel (Level_Editor); CustomAnimations' flip.</summary>
    public class SmallUiTests : HomeTestBase
    {
        /// <summary>
        /// GameObject.Find skips inactive objects, so this throws for an object that is missing or
        /// inactive.
        /// </summary>
        static Transform Find(string name) { return GameObject.Find(name).transform; }

        [Fact]
        public void TheChosenHomeButtonZoomsAwayWhileTheOthersShrinkAndFade()
        {
            OpenHomeSignedIn();
            Click("btn_Left");
            // The assertions expect every home-button tween to have ended within 20 frames.
            Engine.Step(20);
            Assert.Equal(Vector3.one * 1.5f, Find("btn_Left").localScale);
            Assert.Equal(0f, Find("btn_Left").GetComponent<Image>().color.a);
            foreach (var faded in new[] { "btn_Play", "btn_Right", "btn_Settings", "btn_Profile" })
                Assert.Equal(Vector3.zero, Find(faded).localScale);
            // The logout button only fades; the back button is left alone.
            Assert.Equal(Vector3.one, Find("btn_logOut").localScale);
            Assert.Equal(0f, Find("btn_logOut").GetComponent<Image>().color.a);
            Assert.Equal(Vector3.one, Find("btn_Back").localScale);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheFlipAnimationHopsUpAndStretchesOnceWithOrWithoutAParent()
        {
            var sprite = new GameObject("Sprite");
            sprite.transform.SetParent(new GameObject("Player").transform);
            var alone = new GameObject("Alone");
            // A child sprite and a root object get the same call; the hop must be the same 0.1
            // whether or not there is a parent.
            CustomAnimations.FlipAnimation(sprite, 3);
            CustomAnimations.FlipAnimation(alone, 3);
            // The top of the hop, after 0.15 seconds.
            Engine.Step(9);
            Assert.Equal(0.1f, sprite.transform.localPosition.y, 3);
            Assert.Equal(0.1f, alone.transform.localPosition.y, 3);
            // The third argument of Equal is the number of decimal places compared; 1.72 is the
            // stretched y scale at the peak.
            Assert.Equal(1.72f, alone.transform.localScale.y, 3);
            // Nine more frames, 0.3 seconds in all, end the animation with position and scale
            // reset.
            Engine.Step(9);
            Assert.Equal(Vector3.zero, sprite.transform.localPosition);
            Assert.Equal(Vector3.one, alone.transform.localScale);
            Assert.Empty(Errors);
        }

        [Fact]
        public void InTheEditorTheSizeSlidersNameTheirValueAndTheNameFieldLiftsItsPanel()
        {
            OpenHomeSignedIn();
            Click("btn_Left");
            Click("btn_CreateLevel");
            // Allows up to 600 frames for the editor scene, its instance and its grid to exist.
            StepUntil(() => SceneManager.GetActiveScene().name == "Level_Editor" && LevelEditor.Instance != null && LevelEditor.Instance.Grid != null, 600);
            Engine.Step(30);

            Click("btn_LevelSettings");
            Engine.Step();
            var width = global::Player.Program.Find<Slider>("sldr_GridWidth");
            // The default grid is 21 by 16, and each label follows its slider's value.
            Assert.Equal("Width : 21 blocks", width.GetComponentInChildren<Text>().text);
            Assert.Equal("Height : 16 blocks", global::Player.Program.Find<Slider>("sldr_GridHeight").GetComponentInChildren<Text>().text);
            width.value = 30;
            Assert.Equal("Width : 30 blocks", width.GetComponentInChildren<Text>().text);
            Click("btn_CloseLevelSettings");

            Click("btn_EditName");
            var panel = Find("pn_enterLevelName");
            float y = panel.position.y;
            var field = global::Player.Program.Find<InputField>("if_LevelName");
            // A tap on the field focuses it.
            field.ActivateInputField();
            Engine.Step(20);
            // Focus lifts the panel by 200, and losing focus brings it back to where it started.
            Assert.Equal(y + 200, panel.position.y, 3);
            field.DeactivateInputField();
            Engine.Step(20);
            Assert.Equal(y, panel.position.y, 3);
            Assert.Empty(Errors);
        }
    }
}
