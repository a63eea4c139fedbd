/*
 * Fills one pooled row of a level list from a LevelInfoData and wires its Play, Edit and Delete
 * buttons. Setup, called by the pooled scroll rect, passes its data to PopulateView. PopulateView
 * reads the row type from args[0] and an Action array from args[1], writes the texts, shows or
 * hides each statistic group and replaces the button listeners. Play and Edit first run the
 * caller's action. If that throws ArgumentNullException, an error popup is shown and nothing else
 * happens; otherwise Play starts the level for saved rows and Edit loads the editor scene.
 */
using nl.SOLLETIX.FlippedOut;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.LevelEditing;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.PooledScrollRect;
using nl.SOLLETIX.UI;
using nl.SOLLETIX.Utils.Behaviours;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using nl.SOLLETIX.Managers;
using static nl.SOLLETIX.FlippedOut.LevelEditing.LevelEditor;

namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// The pooled scroll rect reuses rows, so PopulateView sets every visual state on each fill;
    /// otherwise a row would keep what earlier data left behind.
    /// </summary>
    public class LevelElement : PooledScrollRectElement<LevelInfoData>, IDataShower
    {
        [SerializeField] Text txt_Header;
        [SerializeField] Text txt_Description;
        // Left side statistics
        [SerializeField] Text txt_Likes;
        [SerializeField] Text txt_PlayCount;
        [SerializeField] Text txt_CompletionRate;
        // Right side statistics
        [SerializeField] Transform tf_Likes;
        [SerializeField] Transform tf_Plays;
        [SerializeField] Transform tf_Completion;

        [SerializeField] Text txt_playsData;
        [SerializeField] Text txt_likesData;
        [SerializeField] Text txt_completionRateData;
        
        [SerializeField] Button btn_Play;
        [SerializeField] Button btn_Edit;
        [SerializeField] Button btn_Delete;

        private LevelsSaved SavedLevels;

        LevelEditorMain levelEditorMain;
        StackElement levelNotUploaded, levelEditorStackElement;

        private void Start()
        {
            transform.localScale = Vector3.one;
            // Finds the LevelsSaved component on a parent once, in Start, and not on every reuse.
            SavedLevels = GetComponentInParent<LevelsSaved>();
        }

        public void DeleteView()
        {
        }

        /// <summary>
        /// data must be a LevelInfoData. args must hold a LevelElementType at index 0 and, at index
        /// 1, an Action array of at least three entries: the actions for play, edit and delete in
        /// that order. The casts throw InvalidCastException on other types.
        /// </summary>
        public void PopulateView(UIData data, object[] args)
        {
            // Scale is reset on every fill, not only in Start, because a row can be filled again
            // after reuse.
            transform.localScale = Vector3.one;

            LevelInfoData levelInfoData = (LevelInfoData)data;
            txt_Header.text = levelInfoData.Name;

            LevelElementType type = (LevelElementType)args[0];
            Action[] actions = (Action[])args[1];

            // Rows of type OTHER show the creator's name; every other type shows the upload date
            // as day-month-year with 24-hour time.
            txt_Description.text = type == LevelElementType.OTHER
                ? levelInfoData.CreatedBy : levelInfoData.UploadDate.ToString("dd-MM-yyyy HH:mm");

            if (txt_Likes != null) { txt_Likes.text = levelInfoData.Likes.ToString(); }
            if (txt_PlayCount != null) { txt_PlayCount.text = levelInfoData.PlayCount.ToString(); }
            // The left-side texts are optional. A CompletionRate of -1 marks an unknown rate and
            // shows "N/A"; any other value is printed unformatted, so 66.66667 stays as it is.
            if (txt_CompletionRate != null) { txt_CompletionRate.text = levelInfoData.CompletionRate == -1 ? "N/A" : levelInfoData.CompletionRate.ToString(); }


            // A zero value hides its statistic group, and a non-zero value shows it again and
            // writes the number. For example, a row first filled with 0 plays hides tf_Plays, and
            // a later fill with 12 plays reactivates it and shows "12".
            if (levelInfoData.PlayCount == 0 && tf_Plays != null)
            {
                tf_Plays.gameObject.SetActive(false);
            }
            else if (txt_playsData != null)
            {
                if (!tf_Plays.gameObject.activeSelf)
                {
                    tf_Plays.gameObject.SetActive(true);
                }
                txt_playsData.text = levelInfoData.PlayCount.ToString();
            }

            if (levelInfoData.Likes == 0 && tf_Likes != null)
            {
                tf_Likes.gameObject.SetActive(false);
            }
            else if (txt_likesData != null)
            {
                if (!tf_Likes.gameObject.activeSelf)
                {
                    tf_Likes.gameObject.SetActive(true);
                }
                txt_likesData.text = levelInfoData.Likes.ToString();
            }

            // Only exactly 0 hides the completion group. -1 is not 0, so an unknown rate keeps the
            // group visible and shows "N/A%".
            if (levelInfoData.CompletionRate == 0 && tf_Completion != null)
            {
                tf_Completion.gameObject.SetActive(false);
            }
            else if (txt_completionRateData != null)
            {
                if (!tf_Completion.gameObject.activeSelf)
                {
                    tf_Completion.gameObject.SetActive(true);
                }
                // F0 rounds to a whole number: 2 completions in 3 plays give 66.666… and display
                // "67%".
                txt_completionRateData.text = (levelInfoData.CompletionRate == -1 ? "N/A" : levelInfoData.CompletionRate.ToString("F0")) + "%";
            }

            // Listeners are removed before new ones are added. Otherwise each reuse would stack
            // another closure bound to older data, and one click would act on several levels.
            btn_Play.onClick.RemoveAllListeners();
            btn_Play.onClick.AddListener(() =>
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShotButton();
                }
                // Only an ArgumentNullException from the caller's action is caught and turned into
                // a load-failed popup; the early return keeps the level from starting. Other
                // exceptions propagate.
                try
                {
                    actions[0].Invoke();
                }
                catch (ArgumentNullException)
                {
                    Popup.ShowErrorPopup("Load failed", $"'{levelInfoData.Name}' failed to load. The file may be deprecated or corrupted.", null, null);
                    return;
                }

                // Only SAVED rows go on to PlayLevel; other row types rely on the action alone.
                if (type == LevelElementType.SAVED)
                {
                    PlayLevel();
                }
            });

            btn_Edit.onClick.RemoveAllListeners();
            btn_Edit.onClick.AddListener(() =>
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShotButton();
                }
                try
                {
                    actions[1].Invoke();
                }
                catch (ArgumentNullException)
                {
                    Popup.ShowErrorPopup("Load failed", $"'{levelInfoData.Name}' failed to load. The file may be deprecated or corrupted.", null, null);
                    return;
                }

                // Once the action succeeds, every row type loads the editor scene.
                EditLevel();
            });

            btn_Delete.onClick.RemoveAllListeners();
            // Delete has no try block, so whatever actions[2] throws reaches the click handler.
            btn_Delete.onClick.AddListener(() =>
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlayOneShotButton();
                }
                actions[2].Invoke();
            });
        }

        public void PopulateViews(UIData[] data, object[] args = null)
        {
        }


        /// <summary>
        /// Logs the screen change and a USER_LEVEL_PLAY event tagged with the CUSTOM level type,
        /// then passes CurrentLevel to LevelEditor.PlayLevel. CurrentLevel is read from the
        /// statically imported LevelEditor at click time, after the play action has run.
        /// </summary>
        void PlayLevel()
        {
            AnalyticsManager.LogScreenChange("Editor Play", "Main_Scene");
            AnalyticsManager.LogEvent("USER_LEVEL_PLAY", new Dictionary<string, string> { { "Level_Type", LevelHolder.LEVEL_TYPE.CUSTOM.ToString() } });
            LevelEditor.PlayLevel(CurrentLevel);
        }

        /// <summary>
        /// Logs the move to the editor screen and loads the Level_Editor scene through the
        /// SceneLoader singleton.
        /// </summary>
        void EditLevel()
        {
            AnalyticsManager.LogScreenChange("Editor Edit", "Level_Editor");
            SingletonBehaviour<SceneLoader>.Instance.LoadScene("Level_Editor");
        }

        /// <summary>
        /// Entry point used by the pooled scroll rect. Despite its name, actions is the whole args
        /// array (row type plus Action array) and not just the actions.
        /// </summary>
        public override void Setup(LevelInfoData data, object[] actions)
        {
            PopulateView(data, actions);
        }
    }
}
