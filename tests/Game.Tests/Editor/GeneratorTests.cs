using System.Linq;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests.Editor
{
    /// <summary>The random level's generator, laying out a path of given obstacles (its test scene) in PCG_Test.</summary>
    public class GeneratorTests : SceneTestBase
    {
        /// <summary>The goal's cell less the player's, in the level generated from the obstacles.</summary>
        Vector2 GoalFromPlayer(params int[] obstacles)
        {
            int length = LevelGenerator.maxPathLength;
            LevelGenerator.maxPathLength = obstacles.Length;
            try
            {
                LoadScene("PCG_Test");
                var generator = Object.FindObjectOfType<LevelGenerator>();
                global::Player.Build.Set(generator, "useTestScene", true);
                global::Player.Build.Set(generator, "testScene", obstacles);
                var holder = new GameObject("LevelHolder").AddComponent<LevelHolder>();
                StepUntil(() => holder.Level != null, 300);
                int[] At(string key) { return holder.Level.Objects.Single(o => o.Key.tileString == key).Value; }
                int[] goal = At("2 Entity_Goal"), player = At("1 Entity_Player");
                return new Vector2(goal[0] - player[0], goal[1] - player[1]);
            }
            finally { LevelGenerator.maxPathLength = length; }
        }

        [Theory]
        [InlineData(LevelGenerator.OBS_DOUBLE_FLIP, -1, 3)]
        [InlineData(LevelGenerator.OBS_FLIP_UTURN, 5, 1)]
        public void ABacktrackResumesAtTheFlipsExit(int flip, int x, int y)
        {
            // Restarting at the level's start instead would put the goal at (-2, -2).
            Assert.Equal(new Vector2(x, y), GoalFromPlayer(flip, LevelGenerator.OBS_BACKTRACK));
            Assert.Empty(Errors);
        }
    }
}
