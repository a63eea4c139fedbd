/*
 * Drives the Home scene's menu. Each test signs in or loads Home, clicks buttons by name, steps
 * the engine a set number of frames, and then checks HomeUI's State, the button labels, the panel
 * canvases and the static menuStateToLoad. OpenHomeSignedIn, Click, Key, StepUntil, Errors and the
 * other helpers come from HomeTestBase. The feedback test restarts the game many times through
 * Launch. Launch quits, resets the engine and clears the signed-in user, so every start counts as
 * a fresh launch that signs in again.
 */
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    /// <summary>HomeUI: the home and play views, the panels it opens, the back key, the feedback panel.</summary>
    public class HomeScreenTests : HomeTestBase
    {
        /// <summary>
        /// Reads the first Text under the named button. The label is how these tests tell the home
        /// view (CREATE / COMMUNITY) from the play view (RANDOM / CONTINUE), since both views share
        /// the same two buttons.
        /// </summary>
        static string Label(string button) { return Button(button).GetComponentInChildren<Text>().text; }
        /// <summary>
        /// A panel counts as open when its Canvas component is enabled, not when its object is
        /// active. GameObject.Find returns null for a missing object, and then this line throws.
        /// </summary>
        static bool CanvasOn(string name) { return GameObject.Find(name).GetComponent<Canvas>().enabled; }

        /// <summary>
        /// Each row names the button clicked in the play view and the level type LevelHolder must
        /// carry afterwards. Only the campaign row also checks the level id taken from the slider.
        /// </summary>
        [Theory]
        [InlineData("btn_Left", LevelHolder.LEVEL_TYPE.RANDOM)]
        [InlineData("btn_Right", LevelHolder.LEVEL_TYPE.CAMPAIGN)]
        public void PlayThenBackThenPlayStartsARandomOrTheSlidersCampaignLevel(string button, LevelHolder.LEVEL_TYPE type)
        {
            // Stores reached level 3 before the scene loads, so the slider's maximum and its
            // starting value both come out as 3.
            PlayerPrefs.SetInt("KEY_LEVEL", 3);
            OpenHomeSignedIn();
            Click("btn_Play");
            Engine.Step(30);
            Assert.Equal(HomeUI.MenuState.PLAY, State);
            Assert.Equal("RANDOM", Label("btn_Left"));
            Assert.Equal("CONTINUE", Label("btn_Right"));
            var slider = global::Player.Program.Find<Slider>("sldr_Level");
            Assert.Equal(3f, slider.maxValue);
            Assert.Equal(3f, slider.value);

            Click("btn_Back");
            Engine.Step(30);
            Assert.Equal(HomeUI.MenuState.HOME, State);
            Assert.Equal("CREATE", Label("btn_Left"));
            Assert.Equal("COMMUNITY", Label("btn_Right"));
            // Leaving the play view hides the level slider's object.
            Assert.False(slider.gameObject.activeSelf);

            Click("btn_Play");
            Engine.Step(30);
            // Setting 5 is above the maximum of 3, so the Slider clamps it back to 3. The value 2
            // then drives the level text, which wraps the number in a size tag.
            slider.value = 5;
            Assert.Equal(3f, slider.value);
            slider.value = 2;
            Assert.Equal("\nLEVEL\n\n<size=70>2</size>", global::Player.Program.Find<Text>("txt_Level").text);
            Click(button);
            // The LevelHolder must already exist and hold the chosen type right after the click,
            // before the scene changes.
            var holder = Object.FindObjectOfType<LevelHolder>();
            Assert.Equal(type, holder.LevelType);
            if (type == LevelHolder.LEVEL_TYPE.CAMPAIGN) Assert.Equal(2, holder.levelID);
            // The click sets menuStateToLoad to PLAY, so returning from the level is expected to
            // reopen the play view.
            Assert.Equal(HomeUI.MenuState.PLAY, HomeUI.menuStateToLoad);
            // Waits up to 120 frames; both level types load the same scene.
            StepUntil(() => SceneManager.GetActiveScene().name == "PCG_Test", 120);
            Assert.Empty(Errors);
        }

        [Fact]
        public void LeftAndRightOpenTheirPanelsAndEscapeStepsBackThenQuits()
        {
            OpenHomeSignedIn();
            Click("btn_Left");
            Assert.Equal(HomeUI.MenuState.SAVED, State);
            Assert.True(CanvasOn("SavedLevelsCanvas"));
            Assert.True(Button("btn_savedLevels").interactable);
            // Escape from an open panel returns to HOME and disables that panel's canvas.
            Key(KeyCode.Escape);
            Assert.Equal(HomeUI.MenuState.HOME, State);
            Assert.False(CanvasOn("SavedLevelsCanvas"));

            // The buttons become interactable again only after the return animation, so the test
            // waits up to 60 frames before each next click.
            StepUntil(() => Button("btn_Right").interactable, 60);
            Click("btn_Right");
            Assert.Equal(HomeUI.MenuState.COMMUNITY, State);
            Assert.True(CanvasOn("CommunityCanvas"));
            Key(KeyCode.Escape);
            Assert.Equal(HomeUI.MenuState.HOME, State);
            Assert.False(CanvasOn("CommunityCanvas"));

            StepUntil(() => Button("btn_Play").interactable, 60);
            Click("btn_Play");
            // Escape from the play view returns to HOME without quitting. Only Escape pressed
            // while already in HOME sets QuitRequested.
            Key(KeyCode.Escape);
            Assert.Equal(HomeUI.MenuState.HOME, State);
            Assert.Equal("CREATE", Label("btn_Left"));
            Assert.False(Engine.QuitRequested);

            Key(KeyCode.Escape);
            Assert.True(Engine.QuitRequested);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// The third value is what menuStateToLoad holds afterwards. SAVED and COMMUNITY are
        /// expected to reset it to HOME, while PLAY keeps it.
        /// </summary>
        [Theory]
        [InlineData(HomeUI.MenuState.SAVED, "SavedLevelsCanvas", HomeUI.MenuState.HOME)]
        [InlineData(HomeUI.MenuState.COMMUNITY, "CommunityCanvas", HomeUI.MenuState.HOME)]
        [InlineData(HomeUI.MenuState.PLAY, null, HomeUI.MenuState.PLAY)]
        public void ASignedInReturnReopensTheRememberedView(HomeUI.MenuState remembered, string canvas, HomeUI.MenuState rememberedAfter)
        {
            SignUp("h");
            // Set before Home loads, the way a return from a level leaves it.
            HomeUI.menuStateToLoad = remembered;
            LoadScene("Home");
            // Waits for the sign-in reply, then 60 frames so the remembered view has had time to
            // open.
            Await(() => CurrentUserInfo.user != null);
            Engine.Step(60);
            Assert.Equal(remembered, State);
            if (canvas != null) Assert.True(CanvasOn(canvas));
            else
            {
                // For PLAY there is no canvas to check, so the test checks that Back and then Play
                // still work from the reopened view.
                Click("btn_Back");
                Engine.Step(60);
                Assert.True(Button("btn_Play").interactable);
                Click("btn_Play");
                Assert.Equal(HomeUI.MenuState.PLAY, State);
            }
            Assert.Equal(rememberedAfter, HomeUI.menuStateToLoad);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Each row pairs a feedback answer with the start of the URL it opens (null when nothing
        /// opens) and with whether the panel comes back three starts later.
        /// </summary>
        [Theory]
        [InlineData("btn_Rate", "https://play.google.com/store/apps/details?id=", false)]
        [InlineData("btn_SendFeedback", "mailto:feedback@flip-support.example?subject=Flip%20feedback&body=", false)]
        [InlineData("btn_HideFeedback", null, true)]
        public void FeedbackPanelComesEveryThirdStartUntilAnsweredForThisVersion(string answer, string url, bool asksAgain)
        {
            SignUp("h");
            // Starts one to three show no panel and the fourth shows it. After an answer, starts
            // five and six show none, and the seventh shows it again only when the panel was just
            // hidden.
            Assert.False(Launch());
            Assert.False(Launch());
            Assert.False(Launch());
            Assert.True(Launch());
            // Cleared so that only the URL opened by the answer is counted.
            Application.OpenedURLs.Clear();
            Click(answer);
            Assert.False(GameObject.Find("pn_Feedback"));
            if (url == null) Assert.Empty(Application.OpenedURLs);
            else
            {
                string opened = Assert.Single(Application.OpenedURLs);
                Assert.StartsWith(url, opened);
                // The mail body ends with the OS, the device model and the app version. It is
                // URL-escaped with plus signs turned into %20.
                if (answer == "btn_SendFeedback")
                    Assert.EndsWith(WWW.EscapeURL("Android version: " + SystemInfo.operatingSystem + "\nDevice model: "
                        + SystemInfo.deviceModel + "\nApp Version: " + Application.version + "\n").Replace("+", "%20"), opened);
            }

            Assert.False(Launch());
            Assert.False(Launch());
            Assert.Equal(asksAgain, Launch());
            Assert.Empty(Errors);
        }

        /// <summary>Quits and starts the game again, signed in; true when the feedback panel came up within six seconds.</summary>
        bool Launch()
        {
            // Only a running Home is quit and reset; the first call starts from whatever scene the
            // test left. Clearing the user makes the next start sign in again.
            if (SceneManager.GetActiveScene().name == "Home")
            {
                Application.Quit();
                Engine.Reset();
                CurrentUserInfo.user = null;
            }
            LoadScene("Home");
            // The panel's five seconds run from the start, whenever the log-in's reply comes.
            float started = Time.time;
            // No panel may appear before 4.5 seconds. After the sign-in reply, the test steps on
            // to 6 seconds, past the panel's delay, and reports whether the panel came up.
            StepUntil(() => Time.time - started >= 4.5f);
            Assert.Null(GameObject.Find("pn_Feedback"));
            Await(() => CurrentUserInfo.user != null);
            StepUntil(() => Time.time - started >= 6f);
            return GameObject.Find("pn_Feedback") != null;
        }
    }
}
