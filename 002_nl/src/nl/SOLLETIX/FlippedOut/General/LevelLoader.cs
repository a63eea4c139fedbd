/*
 * Loads, saves, lists and deletes level JSON files through FileManager under the Asset storage
 * type, with each level stored at "/Levels/{ID}". It also holds the sprite and decoration
 * references that the editor and the scene read. Start fills the midground and background sprite
 * lists, the tile sprites and the decoration weight total, and loads the bundled tutorial levels
 * once into a static array that LoadTutorialLevel indexes. Saving turns LevelData into JSON and
 * records a date in PlayerPrefs keyed by the file path. Loading reads the text back and parses it
 * with LevelData.FromJSON before calling the caller's callback. RandomLevelName builds names from
 * two word lists that it reads from Resources on first use.
 */
using Newtonsoft.Json;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using static nl.SOLLETIX.FlippedOut.General.Tiling;

namespace nl.SOLLETIX.FlippedOut.General
{
    /// <summary>
    /// Unity requires a FileManager component on the same GameObject as this loader.
    /// </summary>
    [RequireComponent(typeof(FileManager))]
    public class LevelLoader : SingletonBehaviour<LevelLoader>
    {
        public const int RANDOM_LEVEL_CAP = 9;
        /// <summary>
        /// Static, so the tutorial levels are loaded once and stay loaded for every later
        /// LevelLoader; Start loads them only while this is null.
        /// </summary>
        private static TextAsset[] tutorialFiles = null;

        [SerializeField]
        private GameObject[] pf_LoadableObjects;

        [SerializeField]
        private Spawnable[] m_Decoration;

        /// <summary>
        /// Sum of every Spawnable's m_Weight, computed in Start; weights 1, 2 and 5 give 8. It
        /// stays 0 when m_Decoration is not assigned.
        /// </summary>
        private float m_TotalDecorationSpawnWeight;

        [SerializeField]
        private Texture2D spriteSheet;

        [TooltipAttribute("Background sprites a player can select in the editor")]
        [HideInInspector]
        public List<Sprite> spr_BackGrounds = new List<Sprite>();

        [SerializeField]
        private Sprite[] spr_BackgroundObjects;

        [TooltipAttribute("Midground sprites a player can select in the editor")]
        [HideInInspector]
        public List<Sprite> spr_MidGrounds = new List<Sprite>();

        [TooltipAttribute("Reference of the ParallaxManager active in the scene")]
        [SerializeField]
        private ParallaxManager background;

        /// <summary>
        /// Used for the level editor, loaded from the Resources/Objects/
        /// </summary>
        public GameObject[] LoadableObjects { get { return pf_LoadableObjects; } }

        public Sprite[] LoadableBackgroundSprites { get { return spr_BackgroundObjects; } }

        public Sprite[] spr_Tiles { get; private set; }

        public Spawnable[] Decorations { get => m_Decoration; }
        public float TotalDecorationSpawnWeight { get => m_TotalDecorationSpawnWeight; }

        private void Start()
        {
            if (m_Decoration != null)
            {
                m_TotalDecorationSpawnWeight = 0;

                foreach (Spawnable spawnable in m_Decoration)
                    m_TotalDecorationSpawnWeight += spawnable.m_Weight;
            }

            spr_MidGrounds.Clear();
            // Slot 0 holds null so that index 0 stands for no midground; the loaded sprites start
            // at index 1.
            spr_MidGrounds.Add(null);
            spr_MidGrounds.AddRange(Resources.LoadAll<Sprite>("Sprites/Midgrounds").ToList());

            // Assigns a new list with everything under Resources/Sprites/Backgrounds, replacing
            // whatever the field held before.
            spr_BackGrounds = Resources.LoadAll<Sprite>("Sprites/Backgrounds").ToList();

            if (spriteSheet != null)
            {
                // Loads all sprites from a Resources asset with the sheet's name, so the sheet
                // must sit under that name directly inside a Resources folder.
                spr_Tiles = Resources.LoadAll<Sprite>(spriteSheet.name);
            }

            if (background == null)
            {
                // Falls back to the first ParallaxManager found in the scene when none was
                // assigned.
                background = FindObjectOfType<ParallaxManager>();
            }

            if (tutorialFiles == null)
                LoadTutorialFiles();
        }

        /// <summary>
        /// Saves the specified level to a file with an name based on the level's ID.
        /// </summary>
        /// <param name="levelData"></param>
        public void SaveLevel(LevelData levelData, Action<CallBackResponse<bool>> callback = null)
        {
            string filePath = GetLevelPath(levelData.ID);
            SaveLevelToFile(levelData, filePath, callback);
        }

        /// <summary>
        /// Loads the level from the file the specified level ID and returns it as the called delegate
        /// </summary>
        /// <param name="levelID"></param>
        /// <param name="callBack"></param>
        public void LoadLevel(int levelID, Action<CallBackResponse<LevelData>> callBack)
        {
            string path = GetLevelPath(levelID);

            // Only the raw text in result.Data is used; it is parsed into LevelData and wrapped in
            // a new response for the caller.
            LoadLevelFromPath(path, (result) =>
            {
                LevelData level = LevelData.FromJSON(result.Data);
                callBack.Invoke(new CallBackResponse<LevelData>(level));
            });
        }

        public Sprite GetBackgroundImage(int index)
        {
            // Out-of-range indices and null entries both fall back to the first background; with 3
            // backgrounds, index 5 returns entry 0.
            if (spr_BackGrounds.Count > index)
            {
                if (spr_BackGrounds[index] == null)
                {
                    return spr_BackGrounds[0];
                }

                return spr_BackGrounds[index];
            }

            return spr_BackGrounds[0];
        }

        public Sprite GetMidgroundImage(int index)
        {
            // Index 0 and any index past the end both return slot 0, which is the null that Start
            // places there, so callers get null for no midground.
            if (spr_MidGrounds.Count > index)
            {
                return spr_MidGrounds[index];
            }

            return spr_MidGrounds[0];
        }

        public ParallaxManager GetParallax()
        {
            return background;
        }

        /// <summary>
        /// Returns all level JSON in the Levels folder.
        /// </summary>
        /// <returns></returns>
        public Dictionary<LevelData, DateTime> GetAllSavedLevels()
        {
            // The folder is created if it is absent, so GetFiles returns an empty array instead of
            // throwing.
            string path = FileManager.Instance.GetPathFor(StorageTypes.Asset, "/Levels/", true);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            string[] files = Directory.GetFiles(path);

            Dictionary<LevelData, DateTime> levels = new Dictionary<LevelData, DateTime>();

            for (int i = 0; i < files.Length; i++)
            {
                //Parse the id of the file 
                string[] splitPath = files[i].Split('/');
                // Only files whose name after the last '/' is a plain integer count as levels; a
                // name such as "12" gives ID 12, and anything else becomes -1 and is skipped.
                bool parseResult = int.TryParse(splitPath[splitPath.Length - 1], out int id);
                id = parseResult ? id : -1;

                if (id == -1)
                    continue;

                try
                {
                    // Each level is read through LoadLevel by its ID and keyed by its LevelData,
                    // with the file's last write time as the value; exceptions raised during that
                    // call are logged and the loop moves on.
                    LoadLevel(id, (response) =>
                    {
                        levels.Add(response.Data, File.GetLastWriteTime(files[i]));
                    });
                }
                catch (Exception e)
                {
                    Debug.LogError("JSON - Can't read level " + id + ": \n" + e.Message);
                }
            }

            // Sorts by write date and then by time of day, then reverses, so the most recently
            // written level comes first.
            levels = levels.OrderBy((c) => { return c.Value.Date; }).ThenBy(c => c.Value.TimeOfDay).Reverse().ToDictionary(x => x.Key, x => x.Value);

            return levels;
        }

        /// <summary>
        /// Reads the JSON from specified path and passes it to the callback.
        /// </summary>
        /// <param name="path"></param>
        private void LoadLevelFromPath(string path, Action<CallBackResponse<string>> callBack)
        {
            FileManager.Instance.LoadTextFile(StorageTypes.Asset, path, Encoding.UTF8, callBack);
        }

        /// <summary>
        /// Loads the LevelData from local storage, made for tutorial
        /// </summary>
        /// <param name="levelID"></param>
        /// <param name="callBack"></param>
        public void LoadTutorialLevel(int levelID, Action<CallBackResponse<LevelData>> callBack)
        {
            // Tutorial IDs are 1-based: ID 1 reads tutorialFiles[0], the file with the lowest
            // numeric name. The callback runs before this method returns.
            LevelData level = LevelData.FromJSON(tutorialFiles[levelID - 1].text);
            callBack.Invoke(new CallBackResponse<LevelData>(level));
        }

        /// <summary>
        /// For example, ID 7 gives "/Levels/7". This same path is the file name for saving, loading
        /// and deleting, and the PlayerPrefs key for the save date.
        /// </summary>
        private string GetLevelPath(int levelID)
        {
            return $"/Levels/{levelID}";
        }

        /// <summary>
        /// Returns the next level id based on previous stored level counts.
        /// </summary>
        /// <returns></returns>
        public static int GetNextLevelID()
        {
            int levelID = -1;

            // Creates the counter at 0 on first use. Each call returns the stored value and stores
            // the next one, so IDs go 0, 1, 2 across calls, and across runs because PlayerPrefs
            // persists them.
            if (!PlayerPrefs.HasKey("PPK_LEVEL_ID"))
            {
                PlayerPrefs.SetInt("PPK_LEVEL_ID", 0);
            }

            levelID = PlayerPrefs.GetInt("PPK_LEVEL_ID");
            PlayerPrefs.SetInt("PPK_LEVEL_ID", levelID + 1);
            return levelID;
        }

        /// <summary>
        /// Writes the given level as a JSON file to the specified path.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="fileName"></param>
        private void SaveLevelToFile(LevelData level, string fileName, Action<CallBackResponse<bool>> callBack = null)
        {
            try
            {
                string json;
                json = level.ToJSON();

                // Update the timestamp on edited level
                String timestamp = DateTime.Now.ToString("dd-MM-yyyy");
                // Stores the save date as day-month-year under the level's path key, for example
                // "/Levels/7".
                PlayerPrefs.SetString(fileName, timestamp);

                FileManager.Instance.SaveTextFile(StorageTypes.Asset, fileName, json, Encoding.UTF8, callBack);
            }
            catch (Exception e)
            {
                // Exceptions from ToJSON or the save call are logged with the level name and
                // exception type; in that case the callback is not called from here.
                Debug.LogError("Error Saving Level: " + level.LevelName + " Exception (" + e.GetType().Name + "): " + e.Message);
            }
        }

        public void DeleteLevelFile(LevelData level)
        {
            string filePath = GetLevelPath(level.ID);

            FileManager.Instance.DeleteAt(filePath, StorageTypes.Asset);
        }

        private void LoadTutorialFiles()
        {
            tutorialFiles = Resources.LoadAll<TextAsset>($"TutorialLevels/");

            // Sorts numerically, so "10" comes after "9" rather than after "1" as string order
            // would place it. Every file name must be an integer, or int.Parse throws.
            Array.Sort(tutorialFiles, delegate (TextAsset first, TextAsset second)
            {
                return int.Parse(first.name).CompareTo(int.Parse(second.name));
            });
        }

        /// <summary>
        /// Serializable so that decoration entries can be set in the Inspector; m_Weight feeds the
        /// total computed in Start.
        /// </summary>
        [Serializable]
        public struct Spawnable
        {
            public GameObject m_GameObject;
            public float m_Weight;
        }
    }

    public static class RandomLevelName
    {
        public static string[] RLN0 = null;
        public static string[] RLN1 = null;

        private static void LoadLevelNamesFromFiles()
        {
            // Skips reloading once either list has been loaded with entries.
            if (RLN0 != null || RLN1 != null)
            {
                if (RLN0.Length > 0 || RLN1.Length > 0)
                {
                    return;
                }
            }

            TextAsset rlnTextFile = Resources.Load("UI/Texts/RLN0") as TextAsset;
            // Splits on the newline character, giving one name per line; a trailing newline leaves
            // an empty last entry.
            RLN0 = rlnTextFile.text.Split("\n"[0]);

            rlnTextFile = Resources.Load("UI/Texts/RLN1") as TextAsset;
            RLN1 = rlnTextFile.text.Split("\n"[0]);
        }

        /// <summary>
        /// Returns a string combining a first and second part to form a random level name
        /// </summary>
        /// <param name="seed">Optional null Int to set a seed for the randomization</param>
        /// <returns></returns>
        public static string GetRandomLevelName(int? seed = null)
        {
            LoadLevelNamesFromFiles();

            if(seed != null)
            {
                // Reseeds UnityEngine.Random's shared state, so the same seed with the same word
                // lists gives the same name, and later Random calls elsewhere continue from this
                // seed.
                UnityEngine.Random.InitState(seed.Value);
            }

            // Random.Range with int arguments excludes the maximum, so indices run from 0 to
            // Length - 1.
            return RLN0[UnityEngine.Random.Range(0, RLN0.Length)] + " " + RLN1[UnityEngine.Random.Range(0, RLN1.Length)];
        }
    }
}
