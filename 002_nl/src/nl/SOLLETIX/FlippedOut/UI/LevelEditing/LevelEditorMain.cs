using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.UI;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using nl.SOLLETIX.FlippedOut.General;
using UnityEngine.UI;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.Managers;

namespace nl.SOLLETIX.FlippedOut.UI.LevelEditing
{
    /// <summary>
    /// LevelEditorMain component, this component serves as a layer between the view and model components.
    /// This component gives access to the editing functions of the level editor.
    /// We can for instance rename a level, reload the level and create a new level.
    /// </summary>
    public class LevelEditorMain : MonoBehaviour
    {
        #region Variables

        #region Static variables
        public static bool fromEditorTestScene = false;
        #endregion Static variables

        #region SerializeField variables
        /// <summary>
        /// NameInput
        /// Input level name field for an existing level
        /// </summary>
        [SerializeField] private NameInput nameInput;

        /// <summary>
        /// NameInput
        /// Input level name field for a new level
        /// </summary>
        [SerializeField] private NameInput ni_NewLevelName;

        [SerializeField] private StackElement levelSelect;

        /// <summary>
        /// LevelEditorSelect
        /// Level editor select level button reference.
        /// </summary>
        [SerializeField] private LevelEditorSelect levelEditorSelect;

        /// <summary>
        /// Button
        /// Continue button
        /// </summary>
        [SerializeField] private Button btn_Continue;

        [SerializeField] private LevelsSaved levelsSaved;

        [SerializeField]
        private Text txt_error;

        [Tooltip("Reference to UILevelEditorMain")]
        /// <summary>
        /// UILevelEditorMain
        /// </summary>
        [SerializeField] private UILevelEditorMain uiLevelEditorMain;
        #endregion SerializeField variables
        #endregion Variables

        #region Methods

        #region Public methods
        /// <summary>
        /// Unity method
        /// Refresh the saved levels and pop the stack element
        /// </summary>
        private void Start()
        {
            if (levelsSaved != null)
            {
                levelsSaved.RefreshLevels();
            }

            // Pops this stack element as soon as the screen starts.
            GetComponent<StackElement>().ActionPop();
        }

        /// <summary>
        /// Method in charge of changing the current level to a new starter level.
        /// After changing the current level, the level gets saved and the level editor scene is loaded.
        /// </summary>
        public void CreateLevel()
        {
            txt_error.gameObject.SetActive(false);
            // This counter is raised before the level is built, though the new ID comes from
            // LevelLoader.GetNextLevelID rather than from it.
            PlayerPrefs.SetInt("levelID", PlayerPrefs.GetInt("levelID") + 1);
            // Starter level on a 21 by 16 grid: a five block floor in row 7 from column 8 to 12,
            // the player standing on it at column 9 and the goal at its right end, column 12.
            LevelData levelData = new LevelData
            {
                ID = LevelLoader.GetNextLevelID(),
                LevelName = RandomLevelName.GetRandomLevelName(null),
                CreatorName = $"Creator unknown",
                Width = 21,
                Height = 16,
                Objects = new[]
                {
                    new KeyValuePair<LevelObject, int[]>(
                        new LevelObject("0 Block_Solid"), new[] {8, 7}),
                    new KeyValuePair<LevelObject, int[]>(
                        new LevelObject("0 Block_Solid"), new[] {9, 7}),
                    new KeyValuePair<LevelObject, int[]>(
                        new LevelObject("0 Block_Solid"), new[] {10, 7}),
                    new KeyValuePair<LevelObject, int[]>(
                        new LevelObject("0 Block_Solid"), new[] {11, 7}),
                    new KeyValuePair<LevelObject, int[]>(
                        new LevelObject("0 Block_Solid"), new[] {12, 7}),
                    new KeyValuePair<LevelObject, int[]>(
                        new LevelObject("1 Entity_Player"), new[] {9, 8}),
                    new KeyValuePair<LevelObject, int[]>(
                        new LevelObject("2 Entity_Goal"), new[] {12, 8}),
                }
            };

            // The creation date is stored under the level name as key, so two levels with the same
            // name share one date entry.
            PlayerPrefs.SetString(levelData.LevelName, DateTime.Now.ToString("dd-MM-yyyy"));

            LevelEditor.CurrentLevel = levelData;

            #region Firebase
            AnalyticsManager.LogScreenChange("Editor Edit", "Level_Editor");

            AnalyticsManager.LogEvent("USER_CREATE_LEVEL");
            #endregion

            // The save runs asynchronously and the scene load below does not wait for it; a failed
            // save only shows a popup afterwards.
            SingletonBehaviour<LevelLoader>.Instance.SaveLevel(levelData, result =>
            {
                // Failure covers both a failed result and a successful call whose data is false.
                if (result.HasFailed || (result.HasSucceeded && !result.Data))
                {
                    // failed to save level
                    Popup.ShowErrorPopup("Failed to Create Level", "Please check device memory as it may be full", "Return Home", () => { uiLevelEditorMain.ReturnToHome(); });
                }
            });
            SingletonBehaviour<SceneLoader>.Instance.LoadScene("Level_Editor");
        }

        public void ReloadLevel()
        {
            SingletonBehaviour<LevelEditor>.Instance.SaveLevel();
        }

        public void UpdateLevelName()
        {
            SingletonBehaviour<LevelEditor>.Instance.ToggleGridOff();
            uiLevelEditorMain.SetCameraScrollable(false);
            // Fills the rename field with the current name so the player edits it rather than
            // typing from scratch.
            nameInput.if_NameInput.text = LevelEditor.CurrentLevel.LevelName;
            #region Firebase
            AnalyticsManager.LogScreenChange("Editor Rename", "Level_Editor");
            #endregion
        }

        /// <summary>
        /// An empty levelName means the name is taken from the input field.
        /// </summary>
        public void RenameLevel(string levelName = "")
        {
            if (levelName == string.Empty)
            {
                LevelEditor.CurrentLevel.LevelName = nameInput.if_NameInput.text;
            }
            else
            {
                LevelEditor.CurrentLevel.LevelName = levelName;
            }

            nameInput.if_NameInput.text = LevelEditor.CurrentLevel.LevelName;

            // The date is stored under the new name; the entry under the old name is not removed.
            PlayerPrefs.SetString(LevelEditor.CurrentLevel.LevelName, DateTime.Now.ToString("dd-MM-yyyy"));

            // if we were in the editor, save the name.
            if (SingletonBehaviour<LevelEditor>.Instance != null)
            {
                SingletonBehaviour<LevelEditor>.Instance.SaveLevel();
            }
            else // otherwise, save the name straight to playing session after opening save data
            {
                // save level, under the name set above (from the argument or the input field)
                var saveData = LevelEditor.CurrentLevel;
                SingletonBehaviour<LevelLoader>.Instance.SaveLevel(LevelEditor.CurrentLevel, response => { });

                SingletonBehaviour<GameUIController>.Instance.UpdateLevelName(saveData.LevelName);
            }

            #region Firebase
            // Flags the name change for the test session's analytics; this expects a LevelTesting
            // instance to exist.
            SingletonBehaviour<LevelTesting>.Instance.Session.nameChanged = true;
            #endregion
        }

        /// <summary>
        /// Shows the name field's message for the typed name's state (LevelNameValidState); any
        /// state but valid disables Rename.
        /// </summary>
        public void CheckLevelName()
        {
            nameInput.State = LevelNameValidState(nameInput.if_NameInput.text);
        }

        /// <summary>
        /// Returns 0 for a valid name, 1 when shorter than two characters, 2 for a disallowed name
        /// and 3 when it starts with a dot.
        /// </summary>
        private int LevelNameValidState(string value)
        {
            List<string> disallowedNames = new List<string> { "alex", "robin", "casey", "jordan", "morgan" };
            List<string> disallowedSymbols = new List<string> { "/" };

            if (value.Length < 2)
                return 1;

            // The name check is case sensitive, so only exact lowercase matches are rejected.
            if (disallowedNames.Contains(value))
                return 2;

            if (value.StartsWith("."))
                return 3; //invalid name

            return 0;
        }

        #endregion Public methods

        #endregion Methods
    }
}
