using System.Collections.Generic;
using System.Net.Http;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using PlayerAssets = Player.Assets;

namespace Game.Tests.Play
{
    /// <summary>
    /// Levels reached as the game reaches them: from Home's buttons, or with the LevelHolder that
    /// HomeUI makes; then played in Main_Scene with the on-screen controls, keys and contacts.
    /// </summary>
    public abstract class PlayTestBase : SceneTestBase
    {
        protected static GameController Game { get { return GameController.Instance; } }
        protected static PlatformerEntityManager Player { get { return Object.FindObjectOfType<PlatformerEntityManager>(); } }

        /// <summary>A signed-in player on Home's play view (PLAY pressed), with campaign progress at keyLevel.</summary>
        protected void OpenPlayMenu(int keyLevel)
        {
            SignUp("p");
            ForgetGameState();
            PlayerPrefs.SetInt("KEY_LEVEL", keyLevel);
            OpenHome();
            Click("btn_Play");
            Engine.Step(30);
        }

        /// <summary>Starts a level with the LevelHolder as HomeUI makes it, and waits until it is played.</summary>
        protected void PlayLevel(LevelHolder.LEVEL_TYPE type, int levelID)
        {
            PlayerAssets.CreateSceneLoader();
            PlayerAssets.CreateLevelLoader();
            Engine.Step();
            var holder = Object.Instantiate(new GameObject("LevelHolder")).AddComponent<LevelHolder>();
            holder.levelID = levelID;
            holder.LevelType = type;
            SceneLoader.Instance.LoadLevelAfterWait();
            WaitUntilPlaying();
        }

        /// <summary>Plays a level of the player's own (a Map), as the level editor's Play starts one.</summary>
        protected void PlayLevel(LevelData level)
        {
            PlayerAssets.CreateSceneLoader();
            var holder = new GameObject("LevelHolder").AddComponent<LevelHolder>();
            holder.LevelType = LevelHolder.LEVEL_TYPE.CUSTOM;
            holder.Level = level;
            SceneManager.LoadScene("PCG_Test");
            WaitUntilPlaying();
        }

        static readonly Dictionary<char, string> s_keys = new Dictionary<char, string>
        {
            { '#', "0 Block_Solid" }, { 'P', "1 Entity_Player" }, { 'G', "2 Entity_Goal" },
            { 'c', "5 Entity_Coin" }, { 'C', "11 Checkpoint" }, { 'm', "13 Decoration_Mushroom" },
            { 'J', "14 Block_Trampoline" }, { 'F', "15 Block_FalseFloor" }, { 'E', "17 Entity_Chaser" },
        };

        /// <summary>A level from rows of characters (the top row first; '.' is empty).</summary>
        protected static LevelData Map(params string[] rows)
        {
            var objects = new List<KeyValuePair<LevelObject, int[]>>();
            for (int r = 0; r < rows.Length; r++)
                for (int x = 0; x < rows[r].Length; x++)
                    if (s_keys.TryGetValue(rows[r][x], out string key))
                        objects.Add(new KeyValuePair<LevelObject, int[]>(new LevelObject(key), new[] { x, rows.Length - 1 - r }));
            return new LevelData
            {
                LevelName = "Playground", CreatorName = "tests", ID = 1, Width = rows[0].Length, Height = rows.Length,
                Objects = objects.ToArray(), Masters = new Vector2[0]
            };
        }

        protected void WaitUntilPlaying()
        {
            StepUntil(() => SceneManager.GetActiveScene().name == "Main_Scene" && Game != null && Game.ReadyToStart
                            && Player != null && Player.CheckForEnemyCollisions && !Player.GetComponent<Rigidbody2D>().isKinematic, 1500);
            Engine.Step(10);
        }

        /// <summary>Presses (pointer enters) or releases (pointer leaves) an on-screen control in the next frame.</summary>
        protected static void Hold(string trigger, bool down)
        {
            var target = global::Player.Program.Find<EventTrigger>(trigger).gameObject;
            EventSystem.Queue(target, down ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit);
        }

        /// <summary>The physics contact the solver would report: other touches go.</summary>
        protected static void Touch(Component go, Component other, string message = "OnTriggerEnter2D")
        {
            Engine.Send(go.gameObject, message, other.GetComponent<Collider2D>());
        }

        protected static T Find<T>(System.Func<T, bool> where) where T : Component
        {
            foreach (var c in Object.FindObjectsOfType<T>()) if (where(c)) return c;
            return null;
        }

        protected static int Playing(string sound)
        {
            int n = 0;
            foreach (Transform t in Object.FindObjectOfType<AudioManager>().transform)
                if (t.name.StartsWith("Sound_" + sound) && t.gameObject.activeSelf && t.GetComponent<AudioSource>().isPlaying) n++;
            return n;
        }
    }
}
