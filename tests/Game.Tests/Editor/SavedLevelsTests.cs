/*
 * Drives Home's saved-levels screen as a signed-in player: creating a level, listing levels read
 * from files, and a row's Play, Edit and Delete buttons. SaveLevel writes a level file straight
 * through the level loader and sets its last-write time, which is what the list sorts on. The list
 * is refreshed by hand after files are written, because it was built when the screen opened. Rows
 * are read back in screen order, top first, so the tests can check their order and press their
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Editor
{
    /// <summary>Home's saved levels: create a level, the list, and a row's Play, Edit and Delete.</summary>
    public class SavedLevelsTests : EditorTestBase
    {
        /// <summary>A player who signs in at the start (stored credentials) and opens the saved levels with CREATE.</summary>
        void OpenSavedLevels()
        {
            SignUp("e");
            ForgetGameState();
            OpenHome();
            Click("btn_Left");
            Engine.Step(30);
        }

        /// <summary>A level file as the editor saves it, last written at the given time.</summary>
        static void SaveLevel(string name, DateTime written, out LevelData level)
        {
            level = Starter();
            level.LevelName = name;
            level.CreatorName = CurrentUserInfo.localUserName;
            LevelLoader.Instance.SaveLevel(level);
            // The file is stored under the level's ID in the Levels folder, and its last-write
            // time sets the date and time the row shows.
            File.SetLastWriteTime(Path.Combine(Application.persistentDataPath, "Levels", level.ID.ToString()), written);
        }

        static LevelElement[] Rows()
        {
            // Sorting on the negated anchored y puts the highest row, the one at the top of the
            // list, first.
            return Object.FindObjectsOfType<LevelElement>().OrderBy(r => -((RectTransform)r.transform).anchoredPosition.y).ToArray();
        }

        static string Header(LevelElement row) { return row.transform.Find("txt_Header").GetComponent<Text>().text; }

        /// <summary>
        /// Invokes the row button's click handler directly and steps once so the press takes
        /// effect.
        /// </summary>
        static void Press(LevelElement row, string button)
        {
            row.transform.Find(button).GetComponent<Button>().onClick.Invoke();
            Engine.Step();
        }

        [Fact]
        public void CreateSavesTheStarterLevelAndOpensItInTheEditor()
        {
            OpenSavedLevels();
            Click("btn_CreateLevel");
            var level = LevelEditor.CurrentLevel;
            Assert.True(level.LevelName.Length > 2);
            var saved = LevelData.FromJSON(SavedFile(level.ID));
            // The created level is saved at once as the 21 by 16 starter with 7 objects.
            Assert.Equal((level.LevelName, 21, 16, 7), (saved.LevelName, saved.Width, saved.Height, saved.Objects.Length));

            StepUntil(() => SceneManager.GetActiveScene().name == "Level_Editor" && Editor != null && Editor.Grid != null, 300);
            Engine.Step(10);
            Assert.Equal((21, 16), (Grid.Width, Grid.Height));
            // The starter puts the player at (9, 8), the goal at (12, 8) and a solid at (8, 7).
            Assert.Equal(new[] { PlayerKey, Goal, Solid }, new[] { KeyAt(9, 8), KeyAt(12, 8), KeyAt(8, 7) });
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheListShowsTheNewestFirstWithItsDateAndTime()
        {
            OpenSavedLevels();
            // With no saved levels, the empty-list message is shown.
            Assert.True(GameObject.Find("txt_noLevels").activeSelf);
            SaveLevel("Older", DateTime.Today.AddDays(-1).AddHours(9), out _);
            SaveLevel("Newer", DateTime.Today.AddHours(15.5), out _);
            // A level whose name starts with a dot is left out of the list, so only two rows
            // appear.
            SaveLevel(".hidden", DateTime.Today, out _);
            // The list was built before these files existed, so it has to be rebuilt to show them.
            Object.FindObjectOfType<nl.SOLLETIX.FlippedOut.UI.LevelEditing.LevelsSaved>().RefreshLevels();
            Engine.Step();

            var rows = Rows();
            Assert.Equal(new[] { "Newer", "Older" }, rows.Select(Header));
            // The afternoon shows on the 24-hour clock.
            Assert.Equal(DateTime.Today.ToString("dd-MM-yyyy") + " 15:30", rows[0].transform.Find("txt_Description").GetComponent<Text>().text);
            // GameObject.Find skips inactive objects, so null here means the empty-list message is
            // hidden.
            Assert.Null(GameObject.Find("txt_noLevels"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void PlayStartsTheSavedLevelAndEditOpensIt()
        {
            OpenSavedLevels();
            SaveLevel("Mine", DateTime.Now, out var level);
            Object.FindObjectOfType<nl.SOLLETIX.FlippedOut.UI.LevelEditing.LevelsSaved>().RefreshLevels();
            Engine.Step();

            Press(Rows()[0], "btn_LevelPlay");
            var holder = Object.FindObjectOfType<LevelHolder>();
            // Play loads the level as a custom level with the saved ID and sets Home to return to
            // the saved list.
            Assert.Equal(LevelHolder.LEVEL_TYPE.CUSTOM, holder.LevelType);
            Assert.Equal(level.ID, holder.Level.ID);
            Assert.Equal(HomeUI.MenuState.SAVED, HomeUI.menuStateToLoad);
            StepUntil(() => SceneManager.GetActiveScene().name == "PCG_Test", 300);
            StepUntil(() => holder.LevelGrid != null, 300);
            // The loaded game grid holds the starter's 7 objects.
            Assert.Equal(7, holder.LevelGrid.GetAllObjects().Count);
            Assert.Empty(Errors);

            // The play-through's LevelHolder is destroyed before Home is opened again for the Edit
            // half.
            Object.Destroy(holder.gameObject);
            OpenSavedLevels();
            Press(Rows()[0], "btn_LevelEdit");
            Assert.Equal("Mine", LevelEditor.CurrentLevel.LevelName);
            StepUntil(() => SceneManager.GetActiveScene().name == "Level_Editor" && Editor != null && Editor.Grid != null, 300);
            Assert.Equal(PlayerKey, KeyAt(9, 8));
            Assert.Empty(Errors);
        }

        [Fact]
        public void DeleteAsksFirstThenRemovesTheFileAndItsKeys()
        {
            OpenSavedLevels();
            SaveLevel("Doomed", DateTime.Now, out var level);
            // A preference keyed by the level's name and a session key for its ID must both be
            // removed by the delete.
            PlayerPrefs.SetString("Doomed", "01-01-2020");
            PlayerPrefs.SetInt(Consts.GetSessionKey(level.ID), 3);
            Object.FindObjectOfType<nl.SOLLETIX.FlippedOut.UI.LevelEditing.LevelsSaved>().RefreshLevels();
            Engine.Step();

            Press(Rows()[0], "btn_LevelDelete");
            // Answering No keeps the row, and the second delete is confirmed with Ok.
            Click("btn_No");
            Assert.Single(Rows());
            Press(Rows()[0], "btn_LevelDelete");
            Click("btn_Ok");

            Assert.Empty(Rows());
            // Confirming removes the level file, both preference keys and the row, and shows the
            // empty-list message again.
            Assert.False(File.Exists(Path.Combine(DataPath, "Levels", level.ID.ToString())));
            Assert.False(PlayerPrefs.HasKey("Doomed"));
            Assert.False(PlayerPrefs.HasKey(Consts.GetSessionKey(level.ID)));
            Assert.True(GameObject.Find("txt_noLevels").activeSelf);
            Assert.Empty(Errors);
        }
    }
}
