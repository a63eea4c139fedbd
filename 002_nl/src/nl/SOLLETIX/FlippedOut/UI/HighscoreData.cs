using LitJson;

namespace nl.SOLLETIX.FlippedOut.UI
{
    public class HighscoreData : UIData
    {
        /// <summary>
        /// Position in the level's high score list, 1 for the fastest; the lists overwrite it with
        /// their own running count.
        /// </summary>
        public int rank;
        public string username;
        /// <summary>
        /// The finish time in milliseconds.
        /// </summary>
        public int completionTime;

        /// <summary>
        /// Builds one high score from a JSON object that must contain rank, username and
        /// completionTime (whole milliseconds).
        /// </summary>
        public static HighscoreData FromJSON(string a_sJson)
        {
            JsonData jsonData = JsonMapper.ToObject(a_sJson);
            HighscoreData data = new HighscoreData();
            data.rank = (int)jsonData["rank"];
            data.username = (string)jsonData["username"];
            data.completionTime = (int)jsonData["completionTime"];
            return data;
        }
    }
}
