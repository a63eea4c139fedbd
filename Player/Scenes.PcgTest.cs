// The PCG_Test scene: the loading screen in which the LevelHolder (brought from Home or the editor)
// builds the chosen level. It has the "PCGTest" marker that LevelHolder waits for, a LevelLoader
// (with its FileManager) for the tutorial files and the generator's prefabs, the LevelGenerator that
// makes random and later campaign levels, and the LoadingLevelUI that animates in and then loads
// Main_Scene through the SceneLoader.
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void PcgTest()
        {
            Build.Camera("Main Camera");
            Build.Object("PCGTest");

            // Created before the generator, so its lists are filled (Start) before the generator reads them.
            Assets.CreateLevelLoader();

            var generator = Build.Object<LevelGenerator>("LevelGenerator");
            Build.Set(generator.GetComponent<Debugger>(), "loggingLevel", LoggingLevel.Release);
            Build.Set(generator, "useTestScene", false);
            Build.Set(generator, "testScene", new int[0]);
            // An overlapping layout starts again with a new seed rather than going on half made.
            Build.Set(generator, "noOverlap", true);

            LoadingScreen();
        }

        /// <summary>LoadingLevelUI: the children of its build parent pop in (the one named "Background"
        /// shows the level's background through RandomBackground), then the fade image fades in.</summary>
        static void LoadingScreen()
        {
            var canvas = Build.Canvas("LoadingCanvas");
            var ui = canvas.gameObject.AddComponent<LoadingLevelUI>();

            var parts = Build.Object("BuildObjects", canvas.transform, true);
            var background = Build.Object<RawImage>("Background", parts.transform, true);
            background.gameObject.AddComponent<RandomBackground>();
            Build.Image("img_Level", parts.transform);
            Build.Text("txt_Loading", parts.transform, "Building level...");
            Build.Image("img_Player", parts.transform);

            var fade = Build.Image("img_Fade", canvas.transform);
            fade.color = new Color(0, 0, 0, 0);

            Build.Set(ui, "FadeImage", fade.rectTransform);
            Build.Set(ui, "buildObjectParent", parts.GetComponent<RectTransform>());
        }
    }
}
