using System;
using System.Collections.Generic;
using System.Net.Http;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests that run the game's scenes: assets and scene builders come from the Player, as does
    /// the game-server stand-in (started once, on loopback). Each test is a fresh start of the game:
    /// the statics that outlive scenes start empty.
    /// </summary>
    public abstract class SceneTestBase : TestBase
    {
        protected const string Password = "secret123";
        static ApiServer.ApiServer s_server;
        static readonly HttpClient s_http = new HttpClient();

        protected static ApiServer.ApiServer Server { get { return s_server; } }

        protected SceneTestBase()
        {
            if (s_server == null) s_server = global::Player.Program.Boot();
            ForgetGameState();
        }

        public override void Dispose()
        {
            base.Dispose();
            ForgetGameState();
        }

        /// <summary>A fresh start of the game: the statics that outlive scenes are emptied.</summary>
        protected static void ForgetGameState()
        {
            CurrentUserInfo.user = null;
            CurrentUserInfo.localUserName = null;
            HomeUI.menuStateToLoad = HomeUI.MenuState.HOME;
            LevelEditor.CurrentLevel = null;
        }

        /// <summary>Loads the scene as the game would and runs one frame so its Start methods run.</summary>
        protected void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            Engine.Step();
            Assert.Equal(name, SceneManager.GetActiveScene().name);
        }

        /// <summary>Runs frames until the condition holds, giving the loopback server real time to answer.</summary>
        protected void Await(Func<bool> condition, double seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < deadline)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(condition(), "condition not reached in " + seconds + " s");
        }

        protected static Button Button(string name) { return global::Player.Program.Find<Button>(name); }

        /// <summary>Clicks an active, interactable button by name, as the player's `click` does.</summary>
        protected static void Click(string name)
        {
            Assert.True(Button(name) != null && Button(name).interactable, name);
            global::Player.Program.Run("click " + name);
        }

        /// <summary>A player the server knows (a unique name), whose credentials the game has stored.</summary>
        protected static string SignUp(string prefix = "u")
        {
            string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", name }, { "password", Password } });
            Assert.True(s_http.PostAsync(s_server.BaseUrl + "/users", form).Result.IsSuccessStatusCode);
            PlayerPrefs.SetString("Username", name);
            PlayerPrefs.SetString("Password", Password);
            return name;
        }

        /// <summary>Home started with stored credentials: it logs in by itself and the menu comes in.</summary>
        protected void OpenHome()
        {
            LoadScene("Home");
            Await(() => CurrentUserInfo.user != null && Button("btn_Play") != null && Button("btn_Play").interactable);
            // The buttons pop in.
            Engine.Step(60);
        }
    }
}
