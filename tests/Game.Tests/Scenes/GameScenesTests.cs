using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using PlayerAssets = Player.Assets;

namespace Game.Tests.Scenes
{
    /// <summary>
    /// A level chosen as Home chooses it reaches PCG_Test through a LevelHolder, is built there and
    /// played in Main_Scene.
    /// </summary>
    public class GameScenesTests : SceneTestBase
    {
        [Theory]
        [InlineData(LevelHolder.LEVEL_TYPE.RANDOM, 0)]
        [InlineData(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1)]
        [InlineData(LevelHolder.LEVEL_TYPE.CAMPAIGN, 9)]
        public void ChosenLevelIsBuiltAndPlayed(LevelHolder.LEVEL_TYPE type, int levelID)
        {
            // What Home brings: the persistent SceneLoader and a LevelLoader that has read the tutorials.
            PlayerAssets.CreateSceneLoader();
            PlayerAssets.CreateLevelLoader();
            Engine.Step();

            // As HomeUI starts a level.
            var holder = Object.Instantiate(new GameObject("LevelHolder")).AddComponent<LevelHolder>();
            holder.levelID = levelID;
            holder.LevelType = type;
            SceneLoader.Instance.LoadLevelAfterWait();

            StepUntil(() => SceneManager.GetActiveScene().name == "PCG_Test", 120);
            StepUntil(() => SceneManager.GetActiveScene().name == "Main_Scene", 900);
            StepUntil(() => GameController.Instance != null && GameController.Instance.ReadyToStart
                            && GameController.Instance.LevelGrid != null
                            && Object.FindObjectOfType<PlatformerEntityManager>() != null, 300);
            Engine.Step(120);

            Assert.Empty(Errors);
            var player = Object.FindObjectOfType<PlatformerEntityManager>();
            Assert.Equal(GameController.Instance.LevelGrid.transform, player.transform.parent);
            Assert.NotNull(GameObject.FindWithTag("Finish"));
            if (type == LevelHolder.LEVEL_TYPE.CAMPAIGN && levelID < 9)
                Assert.Equal("Tutorial 1: Walk", holder.Level.LevelName);
        }
    }
}
