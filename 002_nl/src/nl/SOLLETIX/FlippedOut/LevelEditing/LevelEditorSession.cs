using UnityEngine;
using System.Collections.Generic;
using nl.SOLLETIX.Utils.Behaviours;
using System;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.Managers;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
    public class LevelEditorSession : SingletonBehaviour<LevelEditorSession>
    {
        /// <summary>
        /// How many objects have been added during this level editing session.
        /// </summary>
        public int objectsAdded;
        /// <summary>
        /// How many objects have been removed during this level editing session.
        /// </summary>
        public int objectsRemoved;
        /// <summary>
        /// How many times the level was played during this level editing session.
        /// </summary>
        public int playTestCount;
        /// <summary>
        /// At what time this level editing session was started.
        /// </summary>
        public DateTime startTime;
        /// <summary>
        /// Was the background changed at any point during this level editing session.
        /// </summary>
        public bool backgroundChanged;
        /// <summary>
        /// Was the name changed at any point during this level editing session.
        /// </summary>
        public bool nameChanged;
        /// <summary>
        /// Was a level option applied during this level editing session.
        /// </summary>
        public bool levelOptionsApplied;
        /// <summary>
        /// The amount of sessions this level has been in. This is saved in PlayerPrefs.
        /// </summary>
        public static int SessionCount
        {
            // Falls back to 0 when the level has no saved count yet. LevelEditor.CurrentLevel must
            // not be null when this runs.
            get { return PlayerPrefs.HasKey(Consts.GetSessionKey(LevelEditor.CurrentLevel.ID)) ? PlayerPrefs.GetInt(Consts.GetSessionKey(LevelEditor.CurrentLevel.ID)) : 0;}
            set { PlayerPrefs.SetInt(Consts.GetSessionKey(LevelEditor.CurrentLevel.ID), value); }
        }

        /// <summary>
        /// Also reports the session when the app quits mid-edit.
        /// </summary>
        private void OnApplicationQuit()
        {
            ConcludeLevelEditorSession();
        }

        /// <summary>
        /// Starts the level editing session.
        /// </summary>
        public void StartLevelEditorSession()
        {
            ResetLevelEditorSession();
            // The count is increased on start, so the first session of a level reports 1.
            SessionCount++;
        }

        /// <summary>
        /// Ends the level editing session.
        /// </summary>
        public void ConcludeLevelEditorSession()
        {
            // A session already concluded (CurrentLevel cleared below) has nothing left to report,
            // e.g. when the app quits after the editor's exit.
            if (LevelEditor.CurrentLevel == null)
            {
                return;
            }

            // The parameters must be built before CurrentLevel is cleared below, because
            // SessionCount reads CurrentLevel.
            var parameters = new Dictionary<string, string> {
                {"Objects_Added", objectsAdded.ToString()},
                {"Objects_Removed", objectsRemoved.ToString()},
                {"Background_Changed", backgroundChanged.ToString()},
                {"Name_Changed", nameChanged.ToString()},
                {"Session_Count", SessionCount.ToString()},
                {"Duration", (DateTime.Now - startTime).TotalSeconds.ToString()},
                {"Level_Options_Applied", levelOptionsApplied.ToString()},
                {"Play_Test_Count", playTestCount.ToString()},
            };

            LevelEditor.CurrentLevel = null;
            AnalyticsManager.LogEvent("LEVEL_EDITOR_SESSION_CONCLUDED", parameters);
            ResetLevelEditorSession();
        }

        /// <summary>
        /// Resets the level editing session.
        /// </summary>
        private void ResetLevelEditorSession()
        {
            objectsAdded = 0;
            objectsRemoved = 0;
            playTestCount = 0;
            startTime = DateTime.Now;
            backgroundChanged = false;
            nameChanged = false;
            levelOptionsApplied = false;
        }
    }
}
