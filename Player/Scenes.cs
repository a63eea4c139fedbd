// The scene builders: each creates what its scene's scripts look up, as the Unity scene would.
using System;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The environment setting that holds the game's API base URL.</summary>
        public const string ApiUrlSetting = "GAME_API_URL";

        public static void Register()
        {
            Engine.RegisterScene("Home", BuildHome);
            Engine.RegisterScene("PCG_Test", BuildPcgTest);
            Engine.RegisterScene("Main_Scene", BuildMainScene);
            Engine.RegisterScene("Level_Editor", BuildLevelEditor);
        }

        static partial void Home();
        static partial void PcgTest();
        static partial void MainScene();
        static partial void LevelEditor();

        static void BuildHome() { Home(); }
        static void BuildPcgTest() { PcgTest(); }
        static void BuildMainScene() { MainScene(); }
        static void BuildLevelEditor() { LevelEditor(); }
    }

    public static partial class Assets
    {
        static bool s_registered;

        /// <summary>Fills the Resources registry with the game's assets (once).</summary>
        public static void Register()
        {
            if (s_registered) return;
            s_registered = true;
            Common();
            HomeAssets();
            GameAssets();
            EditorAssets();
        }

        static partial void Common();
        static partial void HomeAssets();
        static partial void GameAssets();
        static partial void EditorAssets();
    }
}
