using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Scenes
{
    public class HomeSceneTests : SceneTestBase
    {
        [Fact]
        public void NewPlayerSignsUpAndStartsARandomLevel()
        {
            LoadScene("Home");
            Engine.Step(300);
            Assert.Empty(Errors);
            Assert.False(Button("btn_Play").interactable);

            // The intro's player reaches the checkpoint (the stand-in has no physics solver, so the
            // trigger is delivered here): the login/register panel opens.
            var player = GameObject.FindWithTag("Player");
            Engine.Send(Object.FindObjectOfType<CollectibleCheckpoint>().gameObject, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Engine.Step();
            Assert.True(GameObject.Find("pn_LoginOrRegister").GetComponent<CanvasGroup>().blocksRaycasts);

            string name = "home" + System.Guid.NewGuid().ToString("N").Substring(0, 6);
            global::Player.Program.Run("type if_Username " + name);
            global::Player.Program.Run("type if_Password secret123");
            global::Player.Program.Run("click btn_Register");
            // Sign-up and login go to the server over loopback: frames run until the reply is in.
            Await(() => PlayerPrefs.GetString("Username") == name);
            // The camera flies up to the menu and the buttons pop in.
            StepUntil(() => Button("btn_Play").interactable, 600);

            global::Player.Program.Run("click btn_Play");
            Engine.Step(30);
            global::Player.Program.Run("click btn_Left");
            var holder = Object.FindObjectOfType<LevelHolder>();
            Assert.NotNull(holder);
            Assert.Equal(LevelHolder.LEVEL_TYPE.RANDOM, holder.LevelType);
            Assert.Empty(Errors);

            StepUntil(() => SceneManager.GetActiveScene().name == "PCG_Test", 300);
            Assert.Same(holder, Object.FindObjectOfType<LevelHolder>());
            Assert.Empty(Errors);
        }
    }
}
