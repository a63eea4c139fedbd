using LitJson;
using System;

namespace nl.SOLLETIX.FlippedOut.UI
{
    public class LevelInfoData : UIData
    {
        public string Name;
        public string CreatedBy;
        public string ID;
        public int Likes = 0;
        public int PlayCount = 0;
        public float CompletionRate = 0f;
        public DateTime UploadDate;

        /// <summary>
        /// Builds level info from a JSON object that must contain id, name, creator, playCount,
        /// likes and completionCount.
        /// </summary>
        public static LevelInfoData FromJSON(string a_sJson)
        {
            JsonData jsonData = JsonMapper.ToObject(a_sJson);
            LevelInfoData data = new LevelInfoData();
            // ToJson writes the id with surrounding quotes when it is a string, so they are
            // stripped; the name and creator are read as the strings they are.
            data.ID = jsonData["id"].ToJson().Replace("\"", string.Empty);
            data.Name = (string)jsonData["name"];
            data.CreatedBy = (string)jsonData["creator"];
            data.PlayCount = (int)jsonData["playCount"];
            data.Likes = (int)jsonData["likes"];
            int completionCount = (int)jsonData["completionCount"];
            // Zero plays leaves the rate at its default 0 and avoids dividing by zero. Example: 3
            // completions out of 12 plays gives 25.
            if (data.PlayCount != 0)
                data.CompletionRate = (float)completionCount / ((float)data.PlayCount) * 100f;

            return data;
        }
    }
}
