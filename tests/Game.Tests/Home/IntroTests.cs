/*
 * Drives the Home scene's intro by reading the player's InputState, sending trigger messages by
 * hand and typing credentials, then checks the camera, the player and the panels after fixed
 * numbers of frames. Each test loads Home with no stored credentials, so the intro runs instead of
 * an automatic login. The first two tests end on the menu state: one reaches it by logging in at
 * the checkpoint, the other by reaching the chest. The third test boots the Player twice on the
 * same data folder to check that registering leaves credentials that the next start logs in with.
 * The frame counts passed to Engine.Step are what line the asserts up with the intro's timing.
 */
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    /// <summary>CameraAnimation: the intro that a player without stored credentials sees, and ShowMenu.</summary>
    public class IntroTests : HomeTestBase
    {
        static Camera MainCamera { get { return Camera.main; } }
        /// <summary>
        /// Looked up by tag on each access, so this gives null once the player object is inactive,
        /// as it is after ShowMenu.
        /// </summary>
        static GameObject Player { get { return GameObject.FindWithTag("Player"); } }

        [Fact]
        public void IntroWalksToTheCheckpointWhereLoginOpensAndTheMenuComesIn()
        {
            // Signing up first makes the name typed later exist on the server. Deleting the stored
            // Username and Password then makes Home run the intro instead of logging in by itself.
            SignUp("h");
            string name = PlayerPrefs.GetString("Username");
            PlayerPrefs.DeleteKey("Username");
            PlayerPrefs.DeleteKey("Password");
            LoadScene("Home");

            // The camera comes down, then pans right while the player walks right.
            var player = Player;
            var input = player.GetComponent<InputState>();
            // Right is not held at load. After 125 frames the camera is down at y 2 and the intro
            // holds Right, and 95 frames later the camera has panned to x -9 while Play is still
            // locked.
            Assert.False(input.GetButtonValue(Buttons.Right));
            Engine.Step(125);
            Assert.Equal(2f, MainCamera.transform.position.y, 3);
            Assert.True(input.GetButtonValue(Buttons.Right));
            Engine.Step(95);
            Assert.Equal(-9f, MainCamera.transform.position.x, 3);
            Assert.False(Button("btn_Play").interactable);

            // The player reaches the checkpoint: it stops, the checkpoint is checked with its sound,
            // and the login/register panel is pushed.
            var checkpoint = Object.FindObjectOfType<CollectibleCheckpoint>();
            // The trigger is sent by hand as if the player's collider had entered the checkpoint,
            // and exactly one Checkpoint sound is expected to start.
            Engine.Send(checkpoint.gameObject, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Assert.Equal(1, SoundsPlaying("Checkpoint"));
            // After 9 frames the spin is at its narrowest, the intro has released Right and the
            // sprite has switched to the checked one.
            Engine.Step(9);
            // CustomAnimations.CollectCheckpoint spins it (its width drops to a tenth and back, twice).
            Assert.Equal(0.1f, checkpoint.transform.localScale.x, 3);
            Assert.False(input.GetButtonValue(Buttons.Right));
            Assert.Equal("CheckpointChecked", checkpoint.GetComponent<SpriteRenderer>().sprite.name);
            var login = GameObject.Find("pn_LoginOrRegister");
            Assert.True(login.GetComponent<CanvasGroup>().blocksRaycasts);

            global::Player.Program.Run("type if_Username " + name);
            global::Player.Program.Run("type if_Password secret123");
            Click("btn_Login");
            // Await waits for the login reply to set the user. StepUntil then runs frames until
            // the menu makes Play interactable, and 30 more frames let the animations settle
            // before the checks.
            Await(() => CurrentUserInfo.user != null);
            StepUntil(() => Button("btn_Play").interactable, 600);
            Engine.Step(30);

            // ShowMenu: the camera flew up and zoomed out, the panel's content went, the blur settled.
            Assert.Equal(61.2f, MainCamera.transform.position.y, 2);
            Assert.Equal(6.5f, MainCamera.orthographicSize, 3);
            // The login panel is emptied rather than destroyed: the object found before the login
            // has no children left.
            Assert.Equal(0, login.transform.childCount);
            Assert.Equal(Vector3.one, checkpoint.transform.localScale);
            Assert.False(player.activeSelf);
            Assert.Equal(2.2f, GameObject.Find("img_Blur").GetComponent<Image>().material.GetFloat("_Size"), 3);
            foreach (var button in new[] { "btn_Left", "btn_Play", "btn_Right" })
                Assert.Equal(Vector3.one, GameObject.Find(button).transform.localScale);
            // HomeUI's CanvasGroup taking raycasts again means the menu accepts input.
            Assert.True(GameObject.Find("HomeUI").GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ReachingTheChestAlsoShowsTheMenu()
        {
            // Without a sign-up the intro runs for 200 frames before the chest's trigger is sent
            // by hand.
            LoadScene("Home");
            Engine.Step(200);
            var chest = Object.FindObjectOfType<ChestScript>();
            Engine.Send(chest.gameObject, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
            // Reaching the chest releases Right, and the menu comes in to the same camera height
            // as after a login.
            Assert.False(Player.GetComponent<InputState>().GetButtonValue(Buttons.Right));
            StepUntil(() => Button("btn_Play").interactable, 600);
            Engine.Step(30);
            Assert.Equal(61.2f, MainCamera.transform.position.y, 2);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AfterQuittingTheNextStartLogsInWithTheStoredCredentials()
        {
            // A new name from a GUID on each run keeps the registration from clashing with users
            // made by earlier runs.
            string name = "h" + System.Guid.NewGuid().ToString("N").Substring(0, 10);
            try
            {
                // A first start of the Player: the new player signs up on the intro's panel, then quits.
                using (global::Player.Program.Boot())
                {
                    LoadScene("Home");
                    // 220 frames bring the intro to where the checkpoint's trigger is sent, and 9
                    // more frames let the login panel open before typing.
                    Engine.Step(220);
                    Engine.Send(Object.FindObjectOfType<CollectibleCheckpoint>().gameObject, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
                    Engine.Step(9);
                    global::Player.Program.Run("type if_Username " + name);
                    global::Player.Program.Run("type if_Password " + Password);
                    Click("btn_Register");
                    Await(() => CurrentUserInfo.user != null);
                    // Quitting inside the boot's using block ends this first start once
                    // registering has stored the credentials.
                    Application.Quit();
                }

                // The next start with the same data folder: its server has only what it kept.
                ForgetGameState();
                // Clearing the game state and resetting the engine leaves only the data folder to
                // carry the user over, so OpenHome has to log in with what registering stored.
                Engine.Reset();
                using (global::Player.Program.Boot())
                    OpenHome();
                Assert.Equal(name, CurrentUserInfo.user.s_username);
                Assert.Empty(Errors);
            }
            finally { System.Environment.SetEnvironmentVariable(global::Player.Scenes.ApiUrlSetting, Server.BaseUrl); }
        }

        /// <summary>
        /// Counts the AudioManager's children whose names start with "Sound_" plus the tag and
        /// whose AudioSource is playing. The checkpoint check expects 1, so a sound started twice
        /// fails it.
        /// </summary>
        static int SoundsPlaying(string tag)
        {
            int n = 0;
            foreach (Transform t in Object.FindObjectOfType<AudioManager>().transform)
                if (t.name.StartsWith("Sound_" + tag) && t.GetComponent<AudioSource>().isPlaying) n++;
            return n;
        }
    }
}
