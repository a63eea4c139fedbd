/*
 * Drives Home's login panel and signed-in menu through real clicks, typed text and the loopback
 * server. OpenLoginPanel gets a new player past the intro, Type fills fields through the player's
 * command line, and ErrorAfter clicks a button and reads the message box once the panel is usable
 * again. Accounts that must already exist are made over HTTP with NewUser before the scene loads.
 * Each test then checks the signed-in user, the stored PlayerPrefs credentials and the error text.
 */
using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using UnityEngine;
using Xunit;

namespace Game.Tests.Online
{
    /// <summary>Signing up, logging in and out from Home's login panel and menu.</summary>
    public class ProfileTests : OnlineTestBase
    {
        /// <summary>A new player's Home: the intro's player reaches the checkpoint and the login panel opens.</summary>
        void OpenLoginPanel()
        {
            LoadScene("Home");
            Engine.Step(300);
            var player = GameObject.FindWithTag("Player");
            // Rather than waiting for physics to carry the player into the checkpoint, the trigger
            // message is sent straight to it with the player's collider, as a contact would report
            // it.
            Engine.Send(Object.FindObjectOfType<CollectibleCheckpoint>().gameObject, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Engine.Step();
        }

        /// <summary>
        /// Field name and text are joined with spaces into one command string.
        /// </summary>
        static void Type(string field, string text) { global::Player.Program.Run("type " + field + " " + text); }

        /// <summary>The message shown once the panel's buttons are back (at once for a field check, after the reply otherwise).</summary>
        string ErrorAfter(string button)
        {
            Click(button);
            // Button returns null while the button is hidden, so this waits for the panel to give
            // its buttons back before reading the message.
            Await(() => Button(button) != null);
            return Text("txt_ErrorBox").text;
        }

        [Fact]
        public void RegisterChecksTheFieldsThenSignsUpAndLogsIn()
        {
            OpenLoginPanel();
            // With both fields empty, this check comes before any length check.
            Assert.Equal("Please fill the input fields", ErrorAfter("btn_Register"));
            Type("if_Username", "abc");
            Type("if_Password", "abc");
            // The password is checked before the username: with both set to "abc", only the
            // password message shows.
            Assert.Equal("Password must contain least 6 characters", ErrorAfter("btn_Register"));
            Type("if_Password", "abc123");
            // "abc123" has six characters and passes, so the three-character name is now the first
            // check to fail.
            Assert.Equal("Username must contain least 6 characters", ErrorAfter("btn_Register"));

            // Unique adds eight hex characters, so the name has 11 and cannot clash with another
            // test's user.
            string name = Unique("abc");
            Type("if_Username", name);
            Click("btn_Register");
            // Registering also signs in, and the user is set only once the server has answered.
            Await(() => CurrentUserInfo.user != null);
            Assert.Equal(name, CurrentUserInfo.user.s_username);
            Assert.Equal(name, PlayerPrefs.GetString("Username"));
            // Signed up and in: a password login with the same name works.
            Form("auth", ("username", name), ("password", "abc123"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void ATakenNameAndAWrongPasswordShowTheServersAnswer()
        {
            // The account exists on the server first, so registering the same name reaches the
            // server's duplicate check.
            string name = NewUser();
            OpenLoginPanel();
            Type("if_Username", name);
            Type("if_Password", Password);
            Assert.Equal("This user already exists", ErrorAfter("btn_Register"));

            Type("if_Password", Password + "x");
            Assert.Equal("Incorrect credentials", ErrorAfter("btn_Login"));
            // A failed login leaves the session empty and stores no username.
            Assert.Null(CurrentUserInfo.user);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("Username"));
        }

        [Fact]
        public void WithNoServerAddressSetLoginShowsAnErrorAndGivesThePanelBack()
        {
            string name = NewUser();
            OpenLoginPanel();
            // The request cannot be built, so none is sent.
            global::Player.Build.Set(APIManager.Instance, "APIBaseURL", "");
            Type("if_Username", name);
            Type("if_Password", Password);
            Assert.Equal("Something went wrong: please try again later\nError : -1", ErrorAfter("btn_Login"));
            Assert.Null(CurrentUserInfo.user);
        }

        [Fact]
        public void LoginSignsInAndTheNextStartLogsInFromTheStoredCredentials()
        {
            string name = NewUser();
            OpenLoginPanel();
            Type("if_Username", name);
            Type("if_Password", Password);
            Click("btn_Login");
            Await(() => CurrentUserInfo.user != null);

            Assert.Equal(name, CurrentUserInfo.user.s_username);
            Assert.Equal(name, CurrentUserInfo.localUserName);
            Assert.Equal(name, PlayerPrefs.GetString("Username"));
            Assert.Equal(Password, PlayerPrefs.GetString("Password"));
            // The token is one the server gave out: it is accepted.
            Send("levels?page=1&search=&sort=0", null, APIManager.Instance.accessToken);

            // The next start: no intro, the stored credentials sign in.
            CurrentUserInfo.user = null;
            // The user is cleared but the stored credentials are kept, so this load is the next
            // start of the game.
            LoadScene("Home");
            Engine.Step();
            // One frame after loading, Home has already chosen the stored-credentials path over
            // the intro.
            Assert.True(Object.FindObjectOfType<CameraAnimation>().AutoLogIn);
            Await(() => CurrentUserInfo.user != null);
            Assert.Equal(name, CurrentUserInfo.user.s_username);
            Assert.Empty(Errors);
        }

        [Fact]
        public void LogoutClearsTheSessionAndReloadsHome()
        {
            SignedInHome(NewUser());
            var home = Object.FindObjectOfType<HomeUI>();
            // The menu's buttons pop in, so the logout button is clicked only once it accepts
            // clicks.
            Await(() => Button("btn_logOut").interactable);

            Click("btn_logOut");
            // Logging out clears the session and the stored credentials at once, before any frame
            // runs.
            Assert.Null(CurrentUserInfo.user);
            Assert.Null(APIManager.Instance.accessToken);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("Username"));
            Assert.Equal(string.Empty, PlayerPrefs.GetString("Password"));

            // Home loads again, on its intro: nobody is signed in.
            Await(() => Object.FindObjectOfType<HomeUI>() != null && Object.FindObjectOfType<HomeUI>() != home);
            Engine.Step();
            // With no credentials stored, Home is back on its intro, whose player is in the scene.
            Assert.False(Object.FindObjectOfType<CameraAnimation>().AutoLogIn);
            Assert.NotNull(GameObject.FindWithTag("Player"));
            Assert.Empty(Errors);
        }
    }
}
