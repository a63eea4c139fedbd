using nl.SOLLETIX.FlippedOut.UI.Home;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Home
{
    /// <summary>Home as a launch of the game finds it: nobody signed in, the plain home view to open.</summary>
    public abstract class HomeTestBase : SceneTestBase
    {
        /// <summary>Home with a stored user: it logs in by itself and shows the menu.</summary>
        protected void OpenHomeSignedIn()
        {
            SignUp("h");
            OpenHome();
        }

        /// <summary>A key pressed for one frame and released (HomeUI reads the release).</summary>
        protected static void Key(KeyCode key) { global::Player.Program.Run("key " + key); }

        protected static T Field<T>(object target, string name) { return (T)global::Player.Build.Get(target, name); }

        protected static HomeUI Ui { get { return Object.FindObjectOfType<HomeUI>(); } }
        protected static HomeUI.MenuState State { get { return Field<HomeUI.MenuState>(Ui, "state"); } }
    }
}
