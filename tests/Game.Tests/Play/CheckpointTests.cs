/*
 * Plays campaign level 8 and small hand-drawn maps to check coins that act as keys and open gates,
 * checkpoints, and death followed by respawn. A respawn must put the player back at the last
 * checkpoint with the clock and collected coins as they were there, and return an enemy to its
 * start. A player inside ground matched by two crush layers must die only once and respawn at the
 * level start.
 */
using System;
using System.Linq;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Play
{
    /// <summary>Keys and the gates they open, checkpoints, death and respawn.</summary>
    public class CheckpointTests : PlayTestBase
    {
        /// <summary>
        /// Matches exact x positions, and returns null once that coin has been collected and
        /// removed.
        /// </summary>
        static CollectibleCoin CoinAt(float x) { return Find<CollectibleCoin>(c => c.transform.position.x == x); }

        [Fact]
        public void CollectingEveryKeyOpensTheGates()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 8);   // coins at x 4, 7, 10; a gate of three blocks at x 11
            var gates = Object.FindObjectsOfType<Trigger>();
            Assert.Equal(3, gates.Length);
            // Each of the three gate blocks needs all three keys.
            Assert.All(gates, g => Assert.Equal(3, g.Keys));

            Touch(CoinAt(4), Player);
            Touch(CoinAt(7), Player);
            Engine.Step(60);
            Assert.Single(Object.FindObjectsOfType<CollectibleCoin>());
            Assert.All(gates, g => Assert.True(g.gameObject.activeSelf));
            // With one key left the gates stay up and the all-keys sound has not played.
            Assert.Equal(0, Playing("Allkeys"));

            Touch(CoinAt(10), Player);
            Assert.Equal(1, Playing("Allkeys"));
            Engine.Step(60);
            // The last key plays the sound at once, and within 60 frames every gate block is gone.
            Assert.All(gates, g => Assert.False(g.gameObject.activeSelf));
            Assert.Empty(Errors);
        }

        [Fact]
        public void AGateCarriedOffTheGridIsLeftForLaterWhenKeysAreCounted()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 8);
            var carried = Find<Trigger>(t => t.transform.position.y == 5);
            carried.transform.position = new Vector3(16.3f, 5f);   // past the right edge, as a platform carries it

            Touch(CoinAt(4), Player);
            Touch(CoinAt(7), Player);
            Touch(CoinAt(10), Player);
            Engine.Step(60);
            // The carried gate is left active, and it is the only Trigger still found.
            Assert.True(carried.gameObject.activeSelf);
            Assert.Equal(new[] { carried }, Object.FindObjectsOfType<Trigger>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void DeathByAChaserRespawnsAtTheCheckpointWithItsClockAndKeys()
        {
            // Coins sit at x 3 and 7 to match the CoinAt calls below, and the checkpoint is
            // touched at x 5.
            PlayLevel(Map(
                "................",
                "................",
                ".P.c.C.c...E..G.",
                "################"));
            var chaser = Object.FindObjectOfType<EnemyBehaviour>();
            Vector3 origin = chaser.transform.position;
            Touch(CoinAt(3), Player);
            Engine.Step(60);

            Player.transform.position = new Vector3(5f, 1f);
            var checkpoint = Object.FindObjectOfType<CollectibleCheckpoint>();
            Touch(checkpoint, Player);
            // The checkpoint saves the clock as it reads at the touch and switches off its own
            // collider.
            TimeSpan saved = Game.checkPointTime;
            Assert.Equal(Game.Time, saved);
            Assert.False(checkpoint.GetComponent<Collider2D>().enabled);
            // This coin is taken after the checkpoint, so the respawn must bring it back.
            Touch(CoinAt(7), Player);

            // Close to the chaser: it comes for the player, and catches it.
            Player.transform.position = new Vector3(9f, 1f);
            Engine.Step(30);
            // The chaser has moved left from its start toward the player.
            Assert.True(chaser.transform.position.x < origin.x);
            Touch(Player, chaser, "OnTriggerStay2D");
            Engine.Step();
            Assert.True(Game.Paused);
            Assert.Equal(1, Playing("Death"));
            // The game-over panel must appear and then go away before the respawn is checked.
            StepUntil(() => Game.pn_GameOver.activeSelf, 120);
            StepUntil(() => !Game.pn_GameOver.activeSelf, 120);
            Engine.Step();

            // The player is back at the checkpoint and the chaser at its start.
            Assert.Equal(new Vector3(5f, 1f), Player.transform.position);
            Assert.Equal(origin, chaser.transform.position);
            Engine.Step(5);
            Vector3 scale = Player.transform.localScale;
            // Only the size of x is checked, since its sign can follow the player's facing.
            Assert.Equal(1f, Mathf.Abs(scale.x));
            Assert.Equal(new Vector2(1f, 1f), new Vector2(scale.y, scale.z));
            // Coin 3 was taken before the checkpoint, so it stays gone.
            Assert.Null(CoinAt(3));
            Assert.True(CoinAt(7).gameObject.activeSelf);
            // The clock resumes from the saved time, within 0.1 s.
            Assert.InRange(Game.Time - saved, TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
            Assert.Empty(Errors);
        }

        [Fact]
        public void CrushedByTwoLayersAtOnceThePlayerDiesOnce()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);
            int terrain = 1 << LayerMask.NameToLayer("Terrain");
            // Both masks include Terrain, so a player inside the ground overlaps two crush layers
            // at once.
            global::Player.Build.Set(Player, "crushLayers", new LayerMask[] { terrain, terrain | 1 << LayerMask.NameToLayer("Water") });
            Vector3 start = Player.transform.position;

            Player.transform.position = new Vector3(5f, 0f);   // inside the ground
            Engine.Step();
            Assert.Equal(1, Playing("Death"));
            StepUntil(() => Game.pn_GameOver.activeSelf, 120);
            StepUntil(() => !Game.pn_GameOver.activeSelf, 120);
            // With no checkpoint taken, the respawn puts the player back where the level started.
            Assert.Equal(start, Player.transform.position);
            Assert.Empty(Errors);
        }
    }
}
