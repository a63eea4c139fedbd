/*
 * Opens the settings panel from a signed-in Home and checks the touch-control layout editor and
 * the volume sliders. A drag is simulated in three steps: a single touch is placed at a screen
 * point, the engine steps, and a Drag event is sent to the control, which then follows the touch.
 * ControllerOptions keeps the saved positions as offsets from the screen centre, and the tests
 * read them back after the panel closes. The remaining tests cover controls pushing each other
 * apart, clamping to the screen, restoring defaults, mixer levels, and the layout used in the game
 * scene.
 */
using System.Threading;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.UI.Home;
using nl.SOLLETIX.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    /// <summary>The settings panel: ChangeMixerLevels on the volume sliders, ControllerOptions for the touch controls.</summary>
    public class SettingsTests : HomeTestBase
    {
        /// <summary>
        /// Used as screen pixels throughout, in the same coordinates as the simulated touches.
        /// </summary>
        static Vector3 At(string control) { return GameObject.Find(control).transform.position; }

        void OpenSettings()
        {
            Click("btn_Settings");
            // Waits until the settings panel is the current screen of its stack, then steps one
            // more frame.
            StepUntil(() => GameObject.Find("pn_Settings").GetComponent<StackElement>().IsCurrentScreen, 60);
            Engine.Step();
        }

        /// <summary>A finger on the screen at (x, y) drags the control there.</summary>
        static void DragTo(string control, float x, float y)
        {
            // Finger 0 in the Moved phase. Send returns whether the control handled the drag, and
            // the test fails if it did not.
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, y), phase = TouchPhase.Moved });
            Engine.Step();
            Assert.True(EventSystem.Send(GameObject.Find(control), EventTriggerType.Drag, null));
        }

        static bool Overlap(string a, string b)
        {
            // Uses the game's own overlap check on the two controls' current positions.
            return Object.FindObjectOfType<ControllerOptions>().CheckForOverlap(At(a), At(b));
        }

        static readonly string[] Controls = { "img_Left", "img_Right", "img_Jump", "img_Flip" };

        [Fact]
        public void SettingsOpenAndEscapeClosesThemAndSavesTheLayout()
        {
            OpenHomeSignedIn();
            OpenSettings();
            Assert.Equal(HomeUI.MenuState.SETTINGS, State);
            // Multi-touch is off while the layout is being edited and comes back on when settings
            // close.
            Assert.False(Input.multiTouchEnabled);
            // With the centre at (960, 540), dropping at (600, 500) should save the offset (600 -
            // 960, 500 - 540) = (-360, -40).
            DragTo("img_Left", 600, 500);

            Key(KeyCode.Escape);
            Assert.Equal(HomeUI.MenuState.HOME, State);
            Assert.True(Input.multiTouchEnabled);
            Assert.False(GameObject.Find("pn_Settings").GetComponent<StackElement>().IsInStack);
            // Kept from the screen's centre (960, 540).
            Assert.Equal(new Vector2(-360, -40), ControllerOptions.LeftButtonPos);

            // Waits for the closing tween to finish so the second opening is not cut short.
            StepUntil(() => Button("btn_Settings").interactable && !LeanTween.isTweening(), 120);
            OpenSettings();
            DragTo("img_Left", 700, 500);
            // The back button saves the layout just as Escape does: 700 - 960 = -260 on x.
            Click("btn_SettingsBack");
            Assert.Equal(HomeUI.MenuState.HOME, State);
            Assert.Equal(new Vector2(-260, -40), ControllerOptions.LeftButtonPos);
            Assert.Empty(Errors);
        }

        [Fact]
        public void DraggingOntoAnotherControlPushesItAwayAndEveryControlStaysOnScreen()
        {
            OpenHomeSignedIn();
            OpenSettings();
            DragTo("img_Right", 600, 500);
            DragTo("img_Jump", 900, 500);
            DragTo("img_Flip", 1200, 500);
            DragTo("img_Left", 620, 510);
            // The equation holds only when img_Left gives way by exactly as much as img_Right is
            // pushed, in the opposite direction.
            Assert.Equal(new Vector3(620, 510), At("img_Left") + (At("img_Right") - new Vector3(600, 500)));
            Assert.False(Overlap("img_Left", "img_Right"));
            Assert.False(Overlap("img_Right", "img_Jump"));

            DragTo("img_Flip", -50, 5000);
            // A drop far off the screen is clamped to 100 pixels inside the edges, so x becomes
            // 100 and y becomes height - 100.
            Assert.Equal(new Vector3(100, Screen.height - 100), At("img_Flip"));
            // Every control keeps the 100-pixel margin, including the controls moved by pushes.
            foreach (var control in Controls)
            {
                var p = At(control);
                Assert.InRange(p.x, 100, Screen.width - 100);
                Assert.InRange(p.y, 100, Screen.height - 100);
            }
            Assert.Empty(Errors);
        }

        [Fact]
        public void DraggingOntoAControlOnTheSameSpotPushesThemApart()
        {
            OpenHomeSignedIn();
            OpenSettings();
            // Both end up on the same spot at the screen's right edge, where the clamp puts them.
            DragTo("img_Left", Screen.width + 300, 500);
            DragTo("img_Right", Screen.width + 300, 500);
            Assert.Equal(At("img_Left"), At("img_Right"));

            // On a thread of its own, so that a drag that never ends fails the test instead of hanging it.
            System.Exception failure = null;
            // Exceptions do not cross threads, so any assertion failure is caught into failure and
            // checked after the join.
            var drag = new Thread(() => { try { DragTo("img_Left", Screen.width - 100, 500); } catch (System.Exception e) { failure = e; } }) { IsBackground = true };
            drag.Start();
            // After a ten-second timeout, the background thread is left running and the test
            // fails.
            Assert.True(drag.Join(10000), "the drag never ended");
            Assert.Null(failure);
            Assert.NotEqual(At("img_Left"), At("img_Right"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void RestoreSetsTheDefaultLayoutSwapAndEffectsVolume()
        {
            // No layout is saved before the first start.
            Assert.False(ControllerOptions.IsSavedSettings());
            OpenHomeSignedIn();
            // A first start stores the default layout.
            Assert.True(ControllerOptions.IsSavedSettings());
            Assert.Equal(new Vector2(-910, -360), ControllerOptions.LeftButtonPos);
            Assert.True(ControllerOptions.UseSwapButton);

            OpenSettings();
            var swap = global::Player.Program.Find<Toggle>("tgl_SwapButton");
            // Switched on and then off so the change handler runs and stores false.
            swap.isOn = true;
            swap.isOn = false;
            Assert.False(ControllerOptions.UseSwapButton);
            DragTo("img_Jump", 800, 600);
            Click("btn_RestoreSettings");
            // Restore puts img_Jump back at its default local position, turns swap back on, and
            // sets the SFX level to 0.5.
            Assert.Equal(new Vector3(910, -120), GameObject.Find("img_Jump").transform.localPosition);
            Assert.True(swap.isOn);
            Assert.True(ControllerOptions.UseSwapButton);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFX"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void VolumeSlidersSetTheMixerAndAreRestoredAtStartAndReleasePlaysTheSoundcheck()
        {
            // A stored MUSIC level must reach both the slider and the mixer at start.
            PlayerPrefs.SetFloat("MUSIC", 0.3f);
            OpenHomeSignedIn();
            // Field reads the component's private mixer field.
            AudioMixer mixer = Field<AudioMixer>(Object.FindObjectOfType<ChangeMixerLevels>(), "mixer");
            float value;
            Assert.Equal(0.3f, global::Player.Program.Find<Slider>("sldr_Music").value);
            Assert.True(mixer.GetFloat("MUSIC", out value));
            Assert.Equal(0.3f, value);

            OpenSettings();
            string[] parameters = { "SFX", "MUSIC", "MASTER" };
            string[] sliders = { "sldr_SFX", "sldr_Music", "sldr_Master" };
            for (int i = 0; i < 3; i++)
            {
                var slider = global::Player.Program.Find<Slider>(sliders[i]);
                // The loop sets SFX to 0.6, MUSIC to 0.7 and MASTER to 0.8.
                slider.value = 0.6f + i * 0.1f;
                // Zero is not applied: the last level stays.
                slider.value = 0f;
                mixer.GetFloat(parameters[i], out value);
                Assert.Equal(0.6f + i * 0.1f, value);
                // The level is stored in PlayerPrefs under the same key as its mixer parameter.
                Assert.Equal(0.6f + i * 0.1f, PlayerPrefs.GetFloat(parameters[i]));
            }

            var soundcheck = GameObject.Find("AudioManager").transform.Find("Sound_Soundcheck(Clone)").GetComponent<AudioSource>();
            Assert.False(soundcheck.isPlaying);
            // Releasing the SFX slider plays the pooled soundcheck clip.
            EventSystem.Send(GameObject.Find("sldr_SFX"), EventTriggerType.PointerUp, null);
            Assert.True(soundcheck.isPlaying);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheGameControlsArePlacedFromTheSavedLayout()
        {
            OpenHomeSignedIn();
            OpenSettings();
            // (500, 300) lies below and left of the centre, so the nearest corner for Left is the
            // bottom-left one.
            DragTo("img_Left", 500, 300);
            Key(KeyCode.Escape);
            StepUntil(() => Button("btn_Play").interactable && !LeanTween.isTweening(), 120);

            Click("btn_Play");
            Engine.Step(30);
            Click("btn_Right");
            // Allows up to 1500 frames for the game scene to load and its GameController to exist.
            StepUntil(() => SceneManager.GetActiveScene().name == "Main_Scene" && GameController.Instance != null, 1500);
            Engine.Step(5);
            var left = (RectTransform)GameObject.Find("grp_Left").transform;
            var jump = (RectTransform)GameObject.Find("grp_Jump").transform;
            // Half a control's width (100) toward the middle; anchored to the nearest corner.
            Assert.Equal(new Vector3(400, 300), left.position);
            Assert.Equal(Vector2.zero, left.anchorMin);
            // Jump is placed at its saved offset plus 100 on x, just as Left ends at 500 - 100 =
            // 400 on x.
            Assert.Equal((Vector3)(ControllerOptions.JumpButtonPos + new Vector2(100, 0)), jump.localPosition);
            Assert.Empty(Errors);
        }
    }
}
