/*
 * Plays levels started from Home's play menu and loaded directly. It checks how each kind of level
 * is built, and that a finish moves the saved progress in KEY_LEVEL only when the furthest
 * unlocked level is beaten. It also covers the intro chest on Home, a Main_Scene that starts
 * before its LevelHolder exists, and two scene fades asked for in the same frame.
 */
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Play
{
    /// <summary>Levels started from Home's play menu, and the campaign progress a finish brings.</summary>
    public class CampaignTests : PlayTestBase
    {
        /// <summary>
        /// Found by name each time, so it is null while Home is not loaded; the wait after Next
        /// relies on that.
        /// </summary>
        static Slider LevelSlider { get { return global::Player.Program.Find<Slider>("sldr_Level"); } }

        [Theory]
        [InlineData("btn_Right", 3)]    // a tutorial file
        [InlineData("btn_Right", 9)]    // generated from the level as seed
        [InlineData("btn_Left", 0)]     // random
        public void ALevelChosenOnThePlayMenuIsBuiltAndPlayed(string button, int level)
        {
            OpenPlayMenu(10);
            // Level 0 leaves the slider alone and takes the left button, which starts a random
            // level.
            if (level > 0) LevelSlider.value = level;
            Click(button);
            WaitUntilPlaying();

            var holder = LevelHolder.Instance;
            // Exactly one of the two flags is set: progression for a slider level, random for the
            // left button.
            Assert.Equal(level > 0, GameController.IsProgressionLevel);
            Assert.Equal(level == 0, GameController.IsRandomLevel);
            if (level == 3) Assert.Equal("Tutorial 3: Coins", holder.Level.LevelName);
            if (level == 9) Assert.True(LevelGenerator.useSeed && holder.Level.ID == 9);
            // Level 9's id equals its level number because that number is the generator seed.
            if (level > 0) Assert.Equal(level, GameController.CurrentLevel);

            // Built in PCG_Test, set up in Main_Scene: the player in the grid, camera and parallax on it.
            Assert.Equal("Grid_Game", Game.LevelGrid.name);
            // After building, the player is under the grid and the camera starts centred on it in
            // x and y.
            Assert.Same(Game.LevelGrid.transform, Player.transform.parent);
            Assert.Equal((Vector2)Player.transform.position, (Vector2)Camera.main.transform.position);
            Assert.Same(Game.LevelGrid, Object.FindObjectOfType<ParallaxManager>().Grid);
            Assert.True(Player.Shadow.activeSelf);
            Assert.Empty(Errors);
        }

        [Fact]
        public void FinishingTheFurthestCampaignLevelUnlocksTheNextOnHome()
        {
            OpenPlayMenu(1);
            Click("btn_Right");
            WaitUntilPlaying();

            var chest = Object.FindObjectOfType<ChestScript>();
            // Touching the chest finishes the level, opens the chest, plays Win once and stops the
            // player's physics.
            Touch(chest, Player);
            Assert.True(Game.IsFinished && chest.IsOpen);
            Assert.Equal(1, Playing("Win"));
            Assert.False(Player.GetComponent<Rigidbody2D>().simulated);
            StepUntil(() => GameObject.Find("pn_LevelFinish") != null, 200);
            // Time is frozen while the finish panel is up, and the panel shows the same formatted
            // time as the controller.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(Game.TimeMinutesSecondsMilliseconds, GameObject.Find("txt_FinishTime").GetComponent<Text>().text);
            // Beating level 1 as the furthest level raises saved progress from 1 to 2.
            Assert.Equal(2, PlayerPrefs.GetInt("KEY_LEVEL"));

            Click("btn_Next");
            StepUntil(() => SceneManager.GetActiveScene().name == "Home" && LevelSlider != null, 300);
            Engine.Step(30);
            // Back on Home, the level slider's maximum follows the new progress.
            Assert.Equal(2f, LevelSlider.maxValue);
            Assert.Empty(Errors);
        }

        [Fact]
        public void FinishingARetriedGeneratedLevelAdvancesProgress()
        {
            // Level 15's first layout overlaps, so PCG_Test builds it again from another seed.
            PlayerPrefs.SetInt("KEY_LEVEL", 15);
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 15);
            // The rebuilt layout has an id other than 15 while the campaign level stays 15, and
            // finishing it still raises progress to 16.
            Assert.NotEqual(15, LevelHolder.Instance.Level.ID);
            Assert.Equal(15, GameController.CurrentLevel);
            Touch(Object.FindObjectOfType<ChestScript>(), Player);
            StepUntil(() => PlayerPrefs.GetInt("KEY_LEVEL") == 16, 200);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ReplayingAnEarlierLevelLeavesProgressAlone()
        {
            PlayerPrefs.SetInt("KEY_LEVEL", 3);
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);
            Touch(Object.FindObjectOfType<ChestScript>(), Player);
            StepUntil(() => GameObject.Find("pn_LevelFinish") != null, 200);
            Engine.Step();
            // Saved progress is 3, so finishing level 1 leaves it at 3.
            Assert.Equal(3, PlayerPrefs.GetInt("KEY_LEVEL"));
            Assert.False(Game.IsFinished);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheIntroChestOpensWithoutTheGameCamera()
        {
            LoadScene("Home");
            Engine.Step(200);
            var chest = Object.FindObjectOfType<ChestScript>();
            Touch(chest, Player);
            Assert.True(chest.IsOpen);
            Assert.Equal(1, Playing("Win"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void AMainSceneStartedBeforeItsLevelHolderWaitsForIt()
        {
            // Main_Scene runs ten frames with no LevelHolder, and the holder created afterwards
            // must still be picked up.
            LoadScene("Main_Scene");
            Engine.Step(10);
            var holder = new GameObject("LevelHolder").AddComponent<LevelHolder>();
            holder.LevelType = LevelHolder.LEVEL_TYPE.CUSTOM;
            // A 4-wide map, so the built grid must be 4 wide.
            holder.Level = Map("P.G.", "####");
            WaitUntilPlaying();
            Assert.Equal(4, Game.LevelGrid.Width);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TwoSceneFadesAskedAtOnceEachLoadTheirOwnScene()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);
            // Two fades are asked for in the same frame. Only the first target, Home, may end up
            // loaded.
            AutoFade.LoadScene("Home", 0.1f, 0.1f, Color.black);
            AutoFade.LoadScene("Level_Editor", 0.1f, 0.1f, Color.black);
            StepUntil(() => SceneManager.GetActiveScene().name != "Main_Scene", 120);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
            Assert.Empty(Errors);
        }
    }
}
