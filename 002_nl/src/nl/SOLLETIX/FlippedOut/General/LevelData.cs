/*
 * Holds one level's size, background choices, clamp flags, placed objects and master modifier
 * cells, and converts them to and from JSON. The Grid constructor snapshots a grid, pairing each
 * object with its integer cell and collecting the cells of master modifiers. ToJSON serializes the
 * public fields with Newtonsoft.Json and renames the keys to the lower-case names FromJSON reads
 * with LitJson, so a new field needs a matching rename and read in both methods.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.General
{
    /// <summary>
    /// Contains all information to (de)serialize a level.
    /// </summary>
    public class LevelData
    {
        public string LevelName;
        public string CreatorName;
        public int ID;
        public int Width, Height;
        public int Background, Midground;
        /// <summary>
        /// Each entry pairs a LevelObject with an int array holding its cell as {x, y}.
        /// </summary>
        public KeyValuePair<nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject, int[]>[] Objects;
        /// <summary>
        /// Cells of objects whose Modifier reports IsMaster, kept as whole numbers in float
        /// vectors.
        /// </summary>
        public Vector2[] Masters;
        public bool IsClampX;
        public bool IsClampY;
        public bool AreLevelLimitsDisplayed;

        public LevelData()
        {
        }

        public LevelData(LevelObjects.Grid grid)
        {
            Width = grid.Width;
            Height = grid.Height;

            var gridObjects = grid.GetAllObjects();
            // Objects gets one slot per grid object, so every object is stored, even those the
            // master checks below skip.
            Objects = new KeyValuePair<nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject, int[]>[gridObjects.Count];

            List<Vector2> masters = new List<Vector2>();

            for (int i = 0; i < gridObjects.Count; i++)
            {
                // Coordinates are cast to int, which truncates toward zero: a position of (3.7,
                // -0.5) is stored as {3, 0}.
                Objects[i] = new KeyValuePair<LevelObjects.LevelObject, int[]>(gridObjects[i].Key, new int[] { (int)gridObjects[i].Value.x, (int)gridObjects[i].Value.y });

                // Objects without a GameObject, or without a Modifier on it, are skipped only for
                // the master list; their entry above is already written.
                if (gridObjects[i].Key.MyObject == null)
                {
                    continue;
                }

                if (gridObjects[i].Key.MyObject.GetComponent<LevelObjects.Modifiers.Modifier>() == null)
                {
                    continue;
                }

                if (gridObjects[i].Key.MyObject.GetComponent<LevelObjects.Modifiers.Modifier>().IsMaster)
                {
                    masters.Add(new Vector2((int)gridObjects[i].Value.x, (int)gridObjects[i].Value.y));
                }
            }
            Masters = masters.ToArray();
        }

        public static LevelData FromJSON(string a_sJson)
        {
            JsonData jData = JsonMapper.ToObject(a_sJson);

            KeyValuePair<nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject, int[]>[] objects = new KeyValuePair<nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject, int[]>[jData["objects"].Count];

            for (int i = 0; i < jData["objects"].Count; i++)
            {
                // blockType and triggerType are parsed from their JSON text with int.Parse, so
                // they must be plain numbers; tileString comes back from ToJson as a quoted
                // literal, and removing the quote characters leaves the bare text.
                nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject key = new nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject
                {
                    BlockType = (BlockType)int.Parse(jData["objects"][i]["key"]["blockType"].ToJson()),
                    cosmeticType = (int)jData["objects"][i]["key"]["cosmeticType"],
                    triggerType = (TriggerType)int.Parse(jData["objects"][i]["key"]["triggerType"].ToJson()),
                    rotation = (nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject.Rotations)(int)jData["objects"][i]["key"]["rotation"],
                    tileString = jData["objects"][i]["key"]["tileString"].ToJson().Replace("\"", string.Empty)
                };
                key.flipped = (int)jData["objects"][i]["key"]["flipped"];

                // The value array is turned back into JSON text and mapped to int[], keeping the
                // {x, y} layout.
                int[] value = JsonMapper.ToObject<int[]>(jData["objects"][i]["value"].ToJson());

                objects[i] = new KeyValuePair<nl.SOLLETIX.FlippedOut.LevelObjects.LevelObject, int[]>(key, value);
            }

            // The ID may arrive as a number or a quoted string; both become digits once quotes are
            // removed, so 42 or "42" gives 42, and any text that is not an integer gives -1.
            string idText = jData["id"].ToJson().Replace("\"", string.Empty);
            int convertedID;
            if (!int.TryParse(idText, out convertedID))
            {
                convertedID = -1;
            }

            // These fields use LitJson's explicit conversions, so each key must hold a value of
            // the matching JSON type.
            LevelData levelData = new LevelData
            {
                ID = convertedID,
                LevelName = (string)jData["name"],
                CreatorName = (string)jData["creator"],
                Width = (int)jData["width"],
                Height = (int)jData["height"],
                Background = (int)jData["background"],
                Midground = (int)jData["midground"],

                IsClampX = (bool)jData["isClampX"],
                IsClampY = (bool)jData["isClampY"],
                AreLevelLimitsDisplayed = (bool)jData["areLevelLimitsDisplayed"],

                Objects = objects
            };

            List<Vector2> masters = new List<Vector2>();
            // masters is the only key checked for presence, so data without it still loads, with
            // an empty Masters array.
            if (jData.ContainsKey("masters") && jData["masters"] != null)
            {
                foreach (JsonData v in jData["masters"])
                {
                    masters.Add(new Vector2(float.Parse(v["x"].ToString()), float.Parse(v["y"].ToString())));
                }
            }
            levelData.Masters = masters.ToArray();

            return levelData;
        }

        public string ToJSON()
        {
            // The flag on APIManager.Instance is set before serialization and not reset in this
            // method, on success or failure.
            API.APIManager.Instance.flag = true;
            try
            {
                // Newtonsoft.Json writes public fields under their C# names and each KeyValuePair
                // as an object with Key and Value, which is why those two are renamed below along
                // with the top-level fields.
                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(this);

                // Renames keys by replacing each quoted key with its colon, so names and values
                // containing these words stay as they are. The "\\r" replacement removes escaped
                // carriage returns from values.
                jsonString = jsonString.Replace("\"LevelName\":", "\"name\":")
                    .Replace("\\r", string.Empty)
                    .Replace("\"CreatorName\":", "\"creator\":")
                    .Replace("\"Width\":", "\"width\":")
                    .Replace("\"Height\":", "\"height\":")
                    .Replace("\"Background\":", "\"background\":")
                    .Replace("\"Midground\":", "\"midground\":")
                    .Replace("\"Value\":", "\"value\":")
                    .Replace("\"ID\":", "\"id\":")
                    .Replace("\"Key\":", "\"key\":")
                    .Replace("\"Objects\":", "\"objects\":")
                    .Replace("\"Masters\":", "\"masters\":")
                    .Replace("\"IsClampX\":", "\"isClampX\":")
                    .Replace("\"IsClampY\":", "\"isClampY\":")
                    .Replace("\"AreLevelLimitsDisplayed\":", "\"areLevelLimitsDisplayed\":");
                return jsonString;
            }
            catch (Exception ex)
            {
                Debug.LogError("Error serializing LevelData: " + LevelName + " Exception (" + ex.GetType().Name + "): " + ex.Message);
                // Passed on to the caller, so no empty level is written or sent in its place.
                throw;
            }
        }
    }
}
