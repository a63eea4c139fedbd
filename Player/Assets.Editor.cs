// The level editor's own prefabs: the block button of the editor's scroll views, the background
// select button, and the prefabs that LevelTesting instantiates for test play and on return.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Assets
    {
        static partial void EditorAssets() { EditorPrefabs.Create(); }
    }

    /// <summary>The editor-only prefabs, made once; the Level_Editor builder sets them into its scripts' fields.</summary>
    internal static class EditorPrefabs
    {
        /// <summary>UILevelEditorMain.buttonPrefab: one is made per Block, named "btn_" + the block's key.</summary>
        public static Button BlockButton;
        /// <summary>UILevelEditorMain.backgroundSelectButton: one per background and per midground sprite.</summary>
        public static GameObject BackgroundSelectButton;
        /// <summary>LevelTesting.testingPrefab ("Testing(Clone)") and backPrefab ("Back(Clone)").</summary>
        public static GameObject Testing, Back;

        public static void Create()
        {
            BlockButton = ImageButton("btn_Block").GetComponent<Button>();
            BackgroundSelectButton = ImageButton("btn_BackgroundSelect");
            Back = Build.Prefab("Back");
            Testing = Build.Prefab("Testing");
            Scenes.EditorTesting(Testing.transform);
        }

        /// <summary>A prefab button whose own Image shows its picture.</summary>
        static GameObject ImageButton(string name)
        {
            var go = Build.Prefab(name, true);
            go.AddComponent<Image>().sprite = Build.BlankSprite();
            go.AddComponent<Button>();
            return go;
        }
    }
}
