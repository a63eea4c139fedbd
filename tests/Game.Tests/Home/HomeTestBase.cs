using System.Collections.Generic;
using System.Net.Http;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    /// <summary>Home as a launch of the game finds it: nobody signed in, the plain home view to open.</summary>
    public abstract class HomeTestBase : SceneTestBase
    {
        protected HomeTestBase() { Forget(); }

        public override void Dispose()
        {
            base.Dispose();
            Forget();
        }

        static void Forget()
        {
            CurrentUserInfo.user = null;
            HomeUI.menuStateToLoad = HomeUI.MenuState.HOME;
        }

        /// <summary>A player who signed up before: the server knows them and their credentials are stored.</summary>
        protected static void StoreSignedUpUser()
        {
            string name = "h" + System.Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", name }, { "password", "secret123" } });
                Assert.True(http.PostAsync(Server.BaseUrl + "/users", form).Result.IsSuccessStatusCode);
            }
            PlayerPrefs.SetString("Username", name);
            PlayerPrefs.SetString("Password", "secret123");
        }

        /// <summary>Home with the stored user: it logs in by itself and shows the menu.</summary>
        protected void OpenHomeSignedIn()
        {
            StoreSignedUpUser();
            LoadScene("Home");
            WaitFor(() => CurrentUserInfo.user != null);
            StepUntil(() => Button("btn_Left").interactable, 600);
            // The buttons pop in.
            Engine.Step(60);
        }

        /// <summary>Runs frames until the server's reply has come in (it arrives on another thread).</summary>
        protected void WaitFor(System.Func<bool> condition)
        {
            var deadline = System.DateTime.UtcNow.AddSeconds(30);
            while (!condition() && System.DateTime.UtcNow < deadline)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(condition(), "no reply from the server");
        }

        protected static Button Button(string name) { return global::Player.Program.Find<Button>(name); }

        protected static void Click(string name)
        {
            Assert.True(Button(name).interactable, name + " is not interactable");
            global::Player.Program.Run("click " + name);
        }

        /// <summary>A key pressed for one frame and released (HomeUI reads the release).</summary>
        protected static void Key(KeyCode key) { global::Player.Program.Run("key " + key); }

        protected static T Field<T>(object target, string name) { return (T)global::Player.Build.Get(target, name); }

        protected static HomeUI Ui { get { return Object.FindObjectOfType<HomeUI>(); } }
        protected static HomeUI.MenuState State { get { return Field<HomeUI.MenuState>(Ui, "state"); } }
    }
}
