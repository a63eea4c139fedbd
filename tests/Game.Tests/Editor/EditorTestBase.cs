using System.Collections.Generic;
using System.IO;
using System.Linq;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Grid = nl.SOLLETIX.FlippedOut.LevelObjects.Grid;

namespace Game.Tests.Editor
{
    /// <summary>
    /// The Level_Editor scene opened on a level as Home's Create or Edit opens it, by a signed-in
    /// player (the game reaches the editor only from Home's menu, which shows after the login), and
    /// driven by taps on its cells and clicks on its buttons.
    /// </summary>
    public abstract class EditorTestBase : SceneTestBase
    {
        protected const string Solid = "0 Block_Solid", PlayerKey = "1 Entity_Player", Goal = "2 Entity_Goal",
            Hazard = "3 Block_Hazard", PlayTest = "7 Entity_PlaytestSpawn", Waypoint = "8 Modifier_Waypoint", Grass = "12 Decoration_Grass";

        protected EditorTestBase()
        {
            CurrentUserInfo.localUserName = "tester";
            // As Home's start leaves the level options (no campaign or random level chosen).
            nl.SOLLETIX.FlippedOut.Game.GameController.SetLevelOptions(-1, false, false);
        }

        /// <summary>The starter level that LevelEditorMain.CreateLevel makes, with extra objects.</summary>
        protected static LevelData Starter(params (string key, int x, int y)[] extra)
        {
            var objects = new[] { 8, 9, 10, 11, 12 }.Select(x => (Solid, x, 7))
                .Append((PlayerKey, 9, 8)).Append((Goal, 12, 8)).Concat(extra);
            return new LevelData
            {
                ID = LevelLoader.GetNextLevelID(), LevelName = "Starter", CreatorName = "Creator unknown", Width = 21, Height = 16, Masters = new Vector2[0],
                Objects = objects.Select(o => new KeyValuePair<LevelObject, int[]>(new LevelObject(o.Item1), new[] { o.Item2, o.Item3 })).ToArray()
            };
        }

        protected void OpenEditor(LevelData level = null)
        {
            LevelEditor.CurrentLevel = level ?? Starter();
            LoadScene("Level_Editor");
            Engine.Step(60);
        }

        /// <summary>The editor as Home's Create opens it, the menu background (with its own player and goal) still alive.</summary>
        protected void OpenEditorFromHome()
        {
            SignUp("e");
            OpenHome();
            StepUntil(() => GameObject.Find("Grid_Background") != null, 300);
            Click("btn_Left");
            Click("btn_CreateLevel");
            StepUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Level_Editor" && GameObject.Find("Grid_Editor") != null, 600);
            Engine.Step(30);
        }

        protected static LevelEditor Editor { get { return LevelEditor.Instance; } }
        protected static Grid Grid { get { return LevelEditor.Instance.Grid; } }
        protected static Cell Cell(int x, int y) { return Grid.GetCellAt(new Vector2(x, y)); }
        protected static LevelObject At(int x, int y, ContentLayer layer = ContentLayer.Blocks) { return Cell(x, y).CellContent[(int)layer]; }
        protected static string KeyAt(int x, int y, ContentLayer layer = ContentLayer.Blocks) { return At(x, y, layer)?.tileString; }
        protected static LevelEditorSession Session { get { return LevelTesting.Instance.Session; } }

        /// <summary>Picks a tab and the block to add from it.</summary>
        protected static void Pick(string tab, string key)
        {
            Click(tab);
            Click("btn_" + key);
        }

        protected static Vector2 ScreenPoint(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }

        protected static void Touch(TouchPhase phase, float x, float y, int frames = 1)
        {
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = ScreenPoint(x, y), phase = phase });
            Engine.Step(frames);
        }

        /// <summary>A one-finger tap on a cell: down, up, then no touch.</summary>
        protected static void Tap(float x, float y)
        {
            Touch(TouchPhase.Began, x, y);
            Touch(TouchPhase.Ended, x, y);
            Input.SetTouches();
            Engine.Step();
        }

        /// <summary>A finger put down on one cell, held there for the given frames, drawn over the others and lifted on the last.</summary>
        protected static void Drag(int holdFrames, params (float x, float y)[] cells)
        {
            Touch(TouchPhase.Began, cells[0].x, cells[0].y);
            Touch(TouchPhase.Stationary, cells[0].x, cells[0].y, holdFrames);
            foreach (var c in cells.Skip(1)) Touch(TouchPhase.Moved, c.x, c.y);
            var last = cells[cells.Length - 1];
            Touch(TouchPhase.Ended, last.x, last.y);
            Input.SetTouches();
            Engine.Step();
        }

        /// <summary>The level file as the game saved it.</summary>
        protected string SavedFile(int id) { return File.ReadAllText(Path.Combine(DataPath, "Levels", id.ToString())); }
    }
}
