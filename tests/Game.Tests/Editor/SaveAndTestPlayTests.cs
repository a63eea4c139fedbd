/*
 * Drives the level editor through the same buttons, taps and text fields a player uses, then reads
 * back the level file written for the level's ID to check what saving produced. Test play goes
 * through StartTestPlay, which waits for the game controller before any assertion, and returning
 * from it is checked by waiting for the editor objects to reappear. Every test ends by asserting
 * that no errors were logged. The analytics test builds its service first and always switches it
 * off again afterwards, so later tests run without it.
 */
using System.Linq;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using nl.SOLLETIX.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Editor
{
    /// <summary>Saving and renaming the level, test play and back, and leaving the editor.</summary>
    public class SaveAndTestPlayTests : EditorTestBase
    {
        /// <summary>Types the text into the field, in place of what it holds.</summary>
        static void Type(string field, string text) { global::Player.Program.Run("type " + field + " " + text); }

        /// <summary>
        /// Presses Test and waits up to 600 steps for the game controller to report ReadyToStart,
        /// then steps 10 more so the test level has settled before the caller inspects it.
        /// </summary>
        void StartTestPlay()
        {
            Click("btn_Test");
            StepUntil(() => GameController.Instance != null && GameController.Instance.ReadyToStart, 600);
            Engine.Step(10);
        }

        [Fact]
        public void RenameDropsForbiddenCharactersAndSaveWritesTheLevelFile()
        {
            // The starter level holds 7 objects, so adding these two waypoints gives the 9 objects
            // expected in the saved file.
            OpenEditor(Starter((Waypoint, 5, 5), (Waypoint, 6, 5)));
            Click("btn_EditName");
            Assert.Equal("Starter", global::Player.Program.Find<InputField>("if_LevelName").text);
            // The typed name loses its '$', '#' and '?' as it is entered, which leaves "My Level".
            Type("if_LevelName", "My$ Level#?");
            Assert.Equal("My Level", global::Player.Program.Find<InputField>("if_LevelName").text);
            Click("btn_Rename");
            Click("btn_Save");

            // The file is read back as raw JSON and parsed, so the test checks both the parsed
            // fields and the serialized text.
            var json = SavedFile(LevelEditor.CurrentLevel.ID);
            var saved = LevelData.FromJSON(json);
            Assert.Equal(("My Level", "tester", 21, 16, 9), (saved.LevelName, saved.CreatorName, saved.Width, saved.Height, saved.Objects.Length));
            // Of the two waypoints, only the one at (5, 5) is written as a master.
            Assert.Equal(new[] { new Vector2(5, 5) }, saved.Masters);
            Assert.Contains("\"tileString\":\"1 Entity_Player\"", json);
            Assert.True(Session.nameChanged);
            Assert.True(LevelEditor.SavedLevel);
            Assert.Empty(Errors);
        }

        [Fact]
        public void SavingAGivenLevelWritesItsMasterWaypoints()
        {
            OpenEditor(Starter((Waypoint, 5, 5), (Waypoint, 6, 5)));
            var level = LevelEditor.CurrentLevel;
            // With no current level in the editor, SaveLevel has to take everything it writes from
            // the level it is given.
            LevelEditor.CurrentLevel = null;
            Editor.SaveLevel(level);
            Assert.Equal(new[] { new Vector2(5, 5) }, LevelData.FromJSON(SavedFile(level.ID)).Masters);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AMasterWaypointRightAfterItsPlacementIsSavedAndTestPlayedOnItsCell()
        {
            OpenEditor(Starter((Solid, 18, 3)));
            Pick("btn_Modify", Waypoint);
            // The first tap puts a waypoint on (18, 3), a cell that already holds a solid, and the
            // second puts one on (17, 3).
            Tap(18, 3);
            Tap(17, 3);
            Click("btn_Decorate");
            Editor.SaveLevel();
            // The master is saved on the cell of the first tap, (18, 3).
            Assert.Equal(new[] { new Vector2(18, 3) }, LevelData.FromJSON(SavedFile(LevelEditor.CurrentLevel.ID)).Masters);
            StartTestPlay();
            // A MovingObject must exist once the test level runs.
            Assert.NotNull(Object.FindObjectOfType<MovingObject>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheEditorsNameNeedsTwoCharacters()
        {
            OpenEditor();
            Click("btn_EditName");
            Assert.Null(GameObject.Find("txt_NameInvalid"));
            Type("if_LevelName", "A");
            Assert.Null(GameObject.Find("txt_NameValid"));
            Assert.NotNull(GameObject.Find("txt_NameInvalid"));
            Assert.False(Button("btn_Rename").interactable);
            Type("if_LevelName", "AB");
            Assert.True(Button("btn_Rename").interactable);
            Assert.Empty(Errors);
        }

        [Fact]
        public void RemovingAWaypointInTheModifyTabLeavesItsGroupSoTheLevelStillSaves()
        {
            OpenEditor(Starter((Waypoint, 5, 5), (Waypoint, 6, 5), (Waypoint, 7, 5)));
            Click("btn_Modify");
            Click("btn_Remove");
            // Removes the waypoint at (5, 5) from its group of three, then gives the removal 40
            // steps to finish.
            Tap(5, 5);
            Engine.Step(40);
            Click("btn_EditName");
            Click("btn_Save");
            var saved = LevelData.FromJSON(SavedFile(LevelEditor.CurrentLevel.ID));
            // The next waypoint, (6, 5), becomes the master, and the two remaining waypoints are
            // both saved.
            Assert.Equal(new[] { new Vector2(6, 5) }, saved.Masters);
            Assert.Equal(2, saved.Objects.Count(o => o.Key.tileString == Waypoint));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TestPlaysTheLevelAndBackReturnsToTheEditor()
        {
            OpenEditor();
            StartTestPlay();
            Assert.Equal(LevelHolder.LEVEL_TYPE.TEST, LevelHolder.Instance.LevelType);
            Assert.True(GameController.Instance.IsTestLevel);
            Assert.Null(GameObject.Find("Grid_Editor"));
            Assert.Null(GameObject.Find("pn_Bottom"));
            // Test play counts as one play test in the session, and the level is saved before it
            // starts: the file holds the starter's 7 objects.
            Assert.Equal(1, Session.playTestCount);
            Assert.Equal(7, LevelData.FromJSON(SavedFile(LevelEditor.CurrentLevel.ID)).Objects.Length);

            Click("btn_Pause");
            Click("btn_Home");
            // Waits up to 120 steps for the test scene to go and for the editor grid and its back
            // object to return.
            StepUntil(() => GameObject.Find("Testing(Clone)") == null && GameObject.Find("Grid_Editor") != null && GameObject.Find("Back(Clone)") != null, 120);
            Engine.Step(10);
            Assert.Null(GameObject.Find("Grid_Game"));
            Assert.NotNull(GameObject.Find("pn_Bottom"));
            // The editor's own camera is Camera.main again after returning.
            Assert.Same(GameObject.Find("Main Camera").GetComponent<Camera>(), Camera.main);
            Pick("btn_Layout", Solid);
            Tap(3, 3);
            // Placing a solid after returning shows the editor still accepts edits.
            Assert.Equal(Solid, KeyAt(3, 3));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TestWithoutAPlayerAndAGoalShowsTheError()
        {
            OpenEditorFromHome();   // the menu background's player and goal don't count
            Click("btn_LevelSettings");
            Click("btn_ClearLevel");
            Click("btn_CloseLevelSettings");
            Engine.Step(40);
            Click("btn_Test");
            Engine.Step(10);
            // With the level cleared, Test opens the error popup instead of starting a test level.
            Assert.True(GameObject.Find("pn_popup_error").GetComponent<StackElement>().IsCurrentScreen);
            Assert.Null(GameObject.Find("Testing(Clone)"));
            Click("btn_CloseError");
            // Closing the error returns to the editor's main screen.
            Assert.True(Object.FindObjectOfType<nl.SOLLETIX.FlippedOut.UI.LevelEditing.UILevelEditorMain>().GetComponent<StackElement>().IsCurrentScreen);
            Pick("btn_Challenge", PlayerKey);
            Tap(5, 3);   // the player tool places a player anew
            Assert.Equal(PlayerKey, KeyAt(5, 3));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheNameOnTheUploadPanelNeedsTwoCharacters()
        {
            OpenEditor();
            StartTestPlay();
            // Sends the goal its trigger message with the player's collider, so the level finishes
            // without being played, then waits up to 300 steps for the upload button.
            Engine.Send(GameObject.FindWithTag("Finish"), "OnTriggerEnter2D", GameObject.FindWithTag("Player").GetComponent<Collider2D>());
            StepUntil(() => Button("btn_Upload") != null, 300);
            Click("btn_Upload");
            Type("if_UploadName", "A");
            Assert.False(Button("btn_SaveName").interactable);
            // "A" is one character too short, and "Up/" passes once the '/' is dropped, leaving
            // "Up", which is saved to both the current level and its file.
            Type("if_UploadName", "Up/");
            Assert.True(Button("btn_SaveName").interactable);
            Click("btn_SaveName");
            Assert.Equal("Up", LevelEditor.CurrentLevel.LevelName);
            Assert.Equal("Up", LevelData.FromJSON(SavedFile(LevelEditor.CurrentLevel.ID)).LevelName);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ExitAfterOnlyAResizeOrOnlyABackgroundChangeSavesIt()
        {
            OpenEditor();
            int id = LevelEditor.CurrentLevel.ID;
            Click("btn_LevelSettings");
            // Only the grid width changes, from 21 to 10, so the exit must save a level whose sole
            // edit is a resize.
            global::Player.Program.Find<Slider>("sldr_GridWidth").value = 10;
            Click("btn_ApplyLevelSettings");
            Click("btn_Exit");
            Assert.Equal(10, LevelData.FromJSON(SavedFile(id)).Width);
            // Home must finish loading before the saved level is opened again for the background
            // half.
            StepUntil(() => SceneManager.GetActiveScene().name == "Home", 300);

            OpenEditor(LevelData.FromJSON(SavedFile(id)));
            Click("btn_Background");
            Object.FindObjectOfType<nl.SOLLETIX.FlippedOut.UI.LevelEditing.UILevelEditorMain>().transform
                .Find("pn_Background/Backgrounds/Scroll View/Content").GetChild(2).GetComponent<Button>().onClick.Invoke();
            Click("btn_CloseBackground");
            Click("btn_Exit");
            Assert.Equal(2, LevelData.FromJSON(SavedFile(id)).Background);
            Assert.Empty(Errors);
        }

        /// <summary>The analytics service, which no scene builder makes: as the game keeps it from its start (on or off).</summary>
        static void Analytics(bool on)
        {
            // The manager is created inside Engine.Building's scope, and its m_enableAnalytics
            // field is set directly to the given value.
            using (Engine.Building())
                global::Player.Build.Set(new GameObject("AnalyticsManager").AddComponent<nl.SOLLETIX.Managers.AnalyticsManager>(), "m_enableAnalytics", on);
        }

        [Fact]
        public void ExitSavesConcludesTheSessionAndReturnsHome()
        {
            Analytics(true);
            // The finally block switches analytics off even when an assertion fails, so it never
            // carries over into other tests.
            try
            {
                OpenEditor();
                Pick("btn_Layout", Solid);
                Tap(3, 3);
                int id = LevelEditor.CurrentLevel.ID;
                Click("btn_Exit");
                // Exiting saves the starter's 7 objects plus the one solid placed, 8 in all, and
                // clears the current level.
                Assert.Equal(8, LevelData.FromJSON(SavedFile(id)).Objects.Length);
                Assert.Null(LevelEditor.CurrentLevel);
                // The concluded-session event reports the one object added, and the session's
                // counter is then reset to 0.
                Assert.Contains(Logs, l => l.Contains("LogEvent LEVEL_EDITOR_SESSION_CONCLUDED") && l.Contains("Objects_Added=1") && l.Contains("Session_Count=1"));
                Assert.Equal(0, Session.objectsAdded);
                Assert.Equal(HomeUI.MenuState.SAVED, HomeUI.menuStateToLoad);
                // After the quit, the log still holds exactly one concluded-session event.
                Application.Quit();   // a quit before Home has loaded reports nothing more
                Assert.Single(Logs, l => l.Contains("LogEvent LEVEL_EDITOR_SESSION_CONCLUDED"));
                StepUntil(() => SceneManager.GetActiveScene().name == "Home", 300);
                Assert.Empty(Errors);
            }
            finally { Analytics(false); }
        }
    }
}
