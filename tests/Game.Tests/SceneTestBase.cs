using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Tests that run the game's scenes: assets and scene builders come from the Player, as does
    /// the game-server stand-in (started once, on loopback).
    /// </summary>
    public abstract class SceneTestBase : TestBase
    {
        static ApiServer.ApiServer s_server;

        protected static ApiServer.ApiServer Server { get { return s_server; } }

        protected SceneTestBase()
        {
            if (s_server == null) s_server = global::Player.Program.Boot();
        }

        /// <summary>Loads the scene as the game would and runs one frame so its Start methods run.</summary>
        protected void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            Engine.Step();
            Assert.Equal(name, SceneManager.GetActiveScene().name);
        }

        static class Assert
        {
            public static void Equal(string expected, string actual) { Xunit.Assert.Equal(expected, actual); }
        }
    }
}
