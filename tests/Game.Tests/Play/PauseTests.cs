/*
 * Checks the level clock, the pause panel and Escape during play. Pausing freezes time and the
 * clock, and Continue resumes without the input that was held before the pause. Restart from the
 * pause panel and Retry from the finish panel both rebuild the level with every coin back, the
 * clock near zero and a new player that moves. Escape pauses the first time and returns to Home
 * the second time, with time running again.
 */
using System;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Play
{
    /// <summary>The level clock, the pause menu and Escape.</summary>
    public class PauseTests : PlayTestBase
    {
        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

        [Fact]
        public void PauseStopsTheClockUntilContinueDropsTheHeldInput()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);
            Engine.Step(60);
            // After 60 frames the clock reads over 0.9 s, and the on-screen timer matches its
            // formatted value.
            Assert.True(Game.Time > TimeSpan.FromSeconds(0.9));
            Assert.Equal(Game.TimeMinutesSecondsMilliseconds, Text("txt_Timer"));

            // Right is held before pausing, to check that Continue drops it.
            Hold("btn_Right", true);
            Engine.Step();
            Click("btn_Pause");
            Assert.True(Game.Paused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(Game.TimeMinutesSecondsMilliseconds, Text("txt_CurrentTime"));
            // The pause panel shows the campaign level number as "- 1 -".
            Assert.Equal("- 1 -", Text("txt_PauseLevelBy"));
            TimeSpan paused = Game.Time;
            Engine.Step(60);
            Assert.Equal(paused, Game.Time);

            Click("btn_Continue");
            Assert.Null(GameObject.Find("pn_LevelPause"));
            // The held Right no longer counts after Continue, though the button was never
            // released.
            Assert.False(Player.GetComponent<InputState>().GetButtonValue(Buttons.Right));
            Engine.Step(60);
            Assert.True(Game.Time > paused + TimeSpan.FromSeconds(0.9));
            Assert.Empty(Errors);
        }

        [Theory]
        [InlineData("btn_Restart")]   // the pause panel's
        [InlineData("btn_Retry")]     // the finish panel's
        public void RestartAndRetryBuildTheLevelAgainWithTheClockAtZeroAndAPlayerThatMoves(string button)
        {
            // One of level 3's four coins is taken, so the rebuilt level must have all four again.
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 3);   // four coins
            var first = Player;
            Touch(Object.FindObjectOfType<CollectibleCoin>(), first);
            Engine.Step(60);
            // Restart is reached through the pause panel, and Retry through finishing at the
            // chest.
            if (button == "btn_Restart") Click("btn_Pause");
            else Touch(Object.FindObjectOfType<ChestScript>(), first);
            StepUntil(() => Button(button) != null, 200);
            Click(button);
            // Waits for a player object other than the first one and a rebuilt game grid.
            StepUntil(() => Player != null && Player != first && Game.LevelGrid != null && Game.LevelGrid.name == "Grid_Game", 300);
            Engine.Step();
            Assert.False(Game.Paused);
            Assert.Equal(4, Object.FindObjectsOfType<CollectibleCoin>().Length);
            Assert.True(Game.Time < TimeSpan.FromSeconds(0.1));
            Hold("btn_Right", true);
            Engine.Step(10);
            var body = Player.GetComponent<Rigidbody2D>();
            // The new player is simulated and moving right.
            Assert.True(!body.isKinematic && body.velocity.x > 0);
            Assert.Empty(Errors);
        }

        [Fact]
        public void EscapePausesAndEscapeAgainGoesBackHome()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);
            global::Player.Program.Run("key Escape");
            Assert.True(Game.Paused);
            Assert.NotNull(GameObject.Find("pn_LevelPause"));

            // The second Escape, given while paused, leads to Home with time running at normal
            // speed again.
            global::Player.Program.Run("key Escape");
            StepUntil(() => SceneManager.GetActiveScene().name == "Home", 300);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Errors);
        }
    }
}
