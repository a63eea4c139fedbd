using nl.SOLLETIX.PooledScrollRect;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// One row of a level's high score list: rank, player name and finish time.
    /// </summary>
    public class HighscoreElement : PooledScrollRectElement<HighscoreData>
    {
        [SerializeField] Text txt_Rank;
        [SerializeField] Text txt_Name;
        [SerializeField] Text txt_Time;

        /// <summary>
        /// The time reads like the in-game timer, minutes:seconds:hundredths; 65437 ms shows as
        /// "01:05:43".
        /// </summary>
        public void PopulateView(HighscoreData data)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(data.completionTime);
            txt_Rank.text = data.rank.ToString();
            txt_Name.text = data.username;
            txt_Time.text = time.Minutes.ToString("d2") + ":" + time.Seconds.ToString("d2") + ":" + (time.Milliseconds / 10).ToString("d2");
        }

        /// <summary>
        /// The actions are not used: a high score row has no buttons.
        /// </summary>
        public override void Setup(HighscoreData data, object[] actions)
        {
            PopulateView(data);
        }
    }
}
