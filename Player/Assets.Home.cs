// Home's own prefabs: the rows of the level and high score lists (with the LayoutElement whose
// minHeight the pooled lists use as row height), the PCG background (with the camera that wanders
// over it), the intro's sprites and chest particles, the settings' audio mixer and the debug HUD's
// console widget (with its row). The shared ones
// (sounds, player, blocks, parallax element, LevelLoader) come from Assets.Common.cs.
using nl.SOLLETIX.FlippedOut.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Player
{
    public static partial class Assets
    {
        static partial void HomeAssets() { HomePrefabs.Create(); }
    }

    /// <summary>The Home-only prefabs, made once; the Home builder sets them into its scripts' fields.</summary>
    internal static class HomePrefabs
    {
        /// <summary>LevelList.Template: a saved level row.</summary>
        public static LevelElement LevelRow;
        /// <summary>LevelList.Template of the community board: a level row with only its play button shown.</summary>
        public static LevelElement CommunityRow;
        /// <summary>HighScoreList.Template: a high score row.</summary>
        public static HighscoreElement HighscoreRow;
        /// <summary>ProfileBoard.pn_UserElement: a followed creator's row, labelled with its name as a button is (UserElement fills nothing in).</summary>
        public static nl.SOLLETIX.FlippedOut.UI.Profile.UserElement UserRow;
        /// <summary>PCGBackground.backgroundPrefab: holds the "PCGBackground Camera" that PCGBackground moves.</summary>
        public static GameObject PcgBackground;
        /// <summary>ChestScript.particleEffect.</summary>
        public static GameObject ChestParticles;
        /// <summary>The mixer the settings' sliders set (exposed SFX, MUSIC and MASTER).</summary>
        public static AudioMixer Mixer;
        /// <summary>The sprites the intro's checkpoint and chest switch to.</summary>
        public static Sprite CheckedCheckpoint, OpenChest;
        /// <summary>HUDNode._widgetPrefab: the console widget (a canvas with the rows' content) and its row prefab.</summary>
        public static Garmerel.Log.Widget.ConsoleWidget ConsoleWidget;

        public static void Create()
        {
            LevelRow = CreateLevelRow(true);
            CommunityRow = CreateLevelRow(false);
            HighscoreRow = CreateHighscoreRow();
            UserRow = Build.Prefab("UserElement", true).AddComponent<nl.SOLLETIX.FlippedOut.UI.Profile.UserElement>();
            Build.Text("Text", UserRow.transform, "UserElement");

            PcgBackground = Build.Prefab("PCGBackground");
            var camera = Build.Object<Camera>("PCGBackground Camera", PcgBackground.transform);
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            camera.transform.position = new Vector3(0, 1000, -10);

            ChestParticles = Build.Prefab("ChestParticles");
            ChestParticles.AddComponent<SpriteRenderer>().sprite = Assets.NamedSprite("ChestParticles");
            Mixer = new AudioMixer { name = "MainMixer" };
            CheckedCheckpoint = Assets.NamedSprite("CheckpointChecked");
            OpenChest = Assets.NamedSprite("ChestOpen");
            ConsoleWidget = CreateConsoleWidget();
        }

        /// <summary>The console widget: a canvas whose content takes a row (ConsoleItemView with its label and button) per log message.</summary>
        static Garmerel.Log.Widget.ConsoleWidget CreateConsoleWidget()
        {
            var row = Build.Prefab("ConsoleItem", true);
            var view = row.AddComponent<ConsoleItemView>();
            view.label = Build.Text("txt_Message", row.transform);
            view.button = Build.Button("btn_Item", row.transform);
            var go = Build.Prefab("ConsoleWidget", true);
            go.AddComponent<Canvas>();
            var widget = go.AddComponent<Garmerel.Log.Widget.ConsoleWidget>();
            Build.Set(widget, "_itemPrefab", view);
            Build.Set(widget, "_content", Build.Object("Content", go.transform, true).transform);
            return widget;
        }

        /// <summary>A level row: name, creator or date, the statistics badges and the play, edit and delete buttons (edit and delete hidden when not own).</summary>
        static LevelElement CreateLevelRow(bool own)
        {
            var go = Build.Prefab("LevelElement", true);
            go.AddComponent<Image>().sprite = Build.BlankSprite();
            go.AddComponent<LayoutElement>().minHeight = 200f;
            var row = go.AddComponent<LevelElement>();
            Transform t = go.transform;
            Build.Set(row, "txt_Header", Build.Text("txt_Header", t));
            Build.Set(row, "txt_Description", Build.Text("txt_Description", t));
            Build.Set(row, "txt_Likes", Build.Text("txt_Likes", t));
            Build.Set(row, "txt_PlayCount", Build.Text("txt_PlayCount", t));
            Build.Set(row, "txt_CompletionRate", Build.Text("txt_CompletionRate", t));
            Build.Set(row, "tf_Likes", Badge("tf_Likes", t, row, "txt_likesData"));
            Build.Set(row, "tf_Plays", Badge("tf_Plays", t, row, "txt_playsData"));
            Build.Set(row, "tf_Completion", Badge("tf_Completion", t, row, "txt_completionRateData"));
            Build.Set(row, "btn_Play", Build.Button("btn_LevelPlay", t));
            Build.Set(row, "btn_Edit", Build.Button("btn_LevelEdit", t));
            Build.Set(row, "btn_Delete", Build.Button("btn_LevelDelete", t));
            t.Find("btn_LevelEdit").gameObject.SetActive(own);
            t.Find("btn_LevelDelete").gameObject.SetActive(own);
            return row;
        }

        static Transform Badge(string name, Transform parent, LevelElement row, string textField)
        {
            var badge = Build.Image(name, parent);
            Build.Set(row, textField, Build.Text(textField, badge.transform));
            return badge.transform;
        }

        static HighscoreElement CreateHighscoreRow()
        {
            var go = Build.Prefab("HighscoreElement", true);
            go.AddComponent<LayoutElement>().minHeight = 100f;
            var row = go.AddComponent<HighscoreElement>();
            Build.Set(row, "txt_Rank", Build.Text("txt_Rank", go.transform));
            Build.Set(row, "txt_Name", Build.Text("txt_Name", go.transform));
            Build.Set(row, "txt_Time", Build.Text("txt_Time", go.transform));
            return row;
        }
    }
}
