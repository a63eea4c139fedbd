/*
 * Checks the AudioManager's pooled one-shot sounds. Each sound tag has a pool of inactive child
 * objects named "Sound_<tag>(Clone)", and a play call takes the next object and plays it. The
 * first test plays the button sound three times through Escape and expects the two pooled objects
 * to be used in turn with no new children added. The second test checks that wind and moving
 * sounds hand back their looping object and that a footstep's pitch lies within range.
 */
using System.Linq;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;
using Xunit;

namespace Game.Tests.Home
{
    /// <summary>The global AudioManager: every PlayOneShot* takes the next object of its ObjectPooler pool and plays it.</summary>
    public class SoundTests : HomeTestBase
    {
        static AudioSource[] Pool(string tag)
        {
            // Includes inactive children so that the idle pool objects are counted too.
            return Object.FindObjectOfType<AudioManager>().GetComponentsInChildren<AudioSource>(true)
                .Where(s => s.name == "Sound_" + tag + "(Clone)").ToArray();
        }

        [Fact]
        public void TheBackKeysSoundTakesThePooledObjectsInTurnAndPlaysThemAgain()
        {
            OpenHomeSignedIn();
            var pool = Pool("Button");
            Assert.Equal(2, pool.Length);
            Assert.All(pool, s => Assert.False(s.gameObject.activeSelf));
            // The child count is taken before playing, to show that reusing the pool adds no
            // objects.
            int children = Object.FindObjectOfType<AudioManager>().transform.childCount;

            var played = new System.Collections.Generic.List<AudioSource>();
            for (int i = 0; i < 3; i++)
            {
                StepUntil(() => Button("btn_Play").interactable, 60);
                Click("btn_Play");
                Engine.Step(10);
                Key(KeyCode.Escape);
                // Escape plays the button sound on exactly one object of the pool.
                played.Add(Assert.Single(pool, s => s.isPlaying));
                // The short clip ends.
                Engine.Step(10);
                Assert.DoesNotContain(pool, s => s.isPlaying);
            }
            Assert.NotSame(played[0], played[1]);
            // With two objects in the pool, the third play goes back to the first object.
            Assert.Same(played[0], played[2]);
            Assert.Equal(children, Object.FindObjectOfType<AudioManager>().transform.childCount);
            Assert.Empty(Errors);
        }

        [Fact]
        public void WindAndMovingHandBackTheirLoopingObjectToBeStopped()
        {
            LoadScene("Home");
            var audio = SingletonBehaviour<AudioManager>.Instance;
            var wind = audio.PlayOneShotWind().GetComponent<AudioSource>();
            var moving = audio.PlayOneShotMoving().GetComponent<AudioSource>();
            Assert.Contains(wind, Pool("Wind"));
            Assert.Contains(moving, Pool("Moving"));
            // Wind starts silent: the caller raises it with the player's speed.
            Assert.Equal(0f, wind.volume);
            Engine.Step(60);
            // Both are still playing after 60 frames, so each stops only when the caller calls
            // Stop.
            Assert.True(wind.isPlaying && moving.isPlaying);
            wind.Stop();
            moving.Stop();
            Assert.False(wind.isPlaying || moving.isPlaying);

            audio.PlayOneShotFootstep();
            var step = Assert.Single(Pool("Footstep"), s => s.isPlaying);
            // The footstep's pitch is expected to fall between 0.1 and 2.
            Assert.InRange(step.pitch, 0.1f, 2f);
            Assert.Empty(Errors);
        }
    }
}
