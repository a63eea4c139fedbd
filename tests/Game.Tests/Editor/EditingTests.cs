/*
 * Drives the level editor through the EditorTestBase helpers. Each test opens it on the default
 * level or on one built by Starter, picks tabs and blocks by button name, taps or drags grid
 * cells, and steps the engine so that moves and animations finish. It then checks each cell's
 * layers, the transforms and sprite alphas, the editor mode, the Session flags and counters,
 * PlayerPrefs and the saved level file. Every test ends on an empty Errors, so an error logged
 * along the way fails it even when the edit worked.
 */
using System.Linq;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using nl.SOLLETIX.FlippedOut.UI.LevelEditing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Editor
{
    /// <summary>Opening a level in the editor and editing it with taps and the tool buttons.</summary>
    public class EditingTests : EditorTestBase
    {
        /// <summary>
        /// Paths are looked up under the first UILevelEditorMain found, so every path below is
        /// relative to that object; with none in the scene, the .transform access throws.
        /// </summary>
        static Transform UI(string path) { return Object.FindObjectOfType<UILevelEditorMain>().transform.Find(path); }
        /// <summary>
        /// Enumerating a Transform yields its direct children in sibling order, which the first
        /// test compares exactly.
        /// </summary>
        static string[] Children(Transform t) { return t.Cast<Transform>().Select(c => c.name).ToArray(); }
        /// <summary>
        /// The layer defaults to Blocks; the tab test expects 0.6 for a faded layer and 1 for the
        /// shown one.
        /// </summary>
        static float Alpha(int x, int y, ContentLayer layer = ContentLayer.Blocks) { return At(x, y, layer).MyObject.GetComponent<SpriteRenderer>().color.a; }
        /// <summary>
        /// Throws when At gives null for the Modifiers layer of that cell.
        /// </summary>
        static bool IsMaster(int x, int y) { return At(x, y, ContentLayer.Modifiers).MyObject.GetComponent<Waypoint>().IsMaster; }

        [Fact]
        public void OpeningMakesABlockButtonPerBlockInItsTabAndTheBackgroundChoices()
        {
            OpenEditor();
            // The expected order puts btn_10 and btn_15 before btn_6, the order of the names as
            // strings rather than of their numbers, so any change in how the buttons are ordered
            // fails here.
            Assert.Equal(new[] { "btn_0 Block_Solid", "btn_10 Block_OneWay", "btn_15 Block_FalseFloor", "btn_6 Block_NoGo", "btn_9 Block_Trigger" },
                Children(UI("pn_Bottom/scrollView/Viewport/Content_Structure")));
            Assert.Equal(new[] { "btn_4 Modifier_Trigger", "btn_8 Modifier_Waypoint" }, Children(UI("pn_Bottom/scrollView/Viewport/Content_Interaction")));
            Assert.Equal(7, UI("pn_Bottom/scrollView/Viewport/Content_Entities").childCount);
            Assert.Equal(3, UI("pn_Bottom/scrollView/Viewport/Content_Decoration").childCount);
            Assert.Equal(3, UI("pn_Background/Backgrounds/Scroll View/Content").childCount);
            Assert.Equal(4, UI("pn_Background/Midgrounds/Scroll View/Content").childCount);   // "none" and the three midgrounds
            Assert.Equal(LevelEditor.EditorMode.MovingObject, Editor.CurrentEditorMode);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TapsAddTheBlockAStrokePaintsAndASecondTapFlipsIt()
        {
            OpenEditor();
            Pick("btn_Layout", Solid);
            Tap(3, 3);
            // With 0 as first argument the stroke paints, so (4, 4), (5, 4) and (6, 4) each get
            // Solid; the tests that pass 35 move a block instead.
            Drag(0, (4, 4), (5, 4), (6, 4));
            // objectsAdded must still read 4, one per Solid cell, so this tap at (30, 3) adds
            // nothing.
            Tap(30, 3);
            Assert.Equal(new[] { Solid, Solid, Solid, Solid }, new[] { KeyAt(3, 3), KeyAt(4, 4), KeyAt(5, 4), KeyAt(6, 4) });
            Assert.Equal(4, Session.objectsAdded);

            Tap(3, 3);
            Assert.Equal(1, At(3, 3).flipped);
            // A flip shows as a mirror: flipped becomes 1 and localScale.x becomes -1.
            Assert.Equal(-1f, At(3, 3).MyObject.transform.localScale.x);
            Pick("btn_Layout", "6 Block_NoGo");
            Tap(3, 3);   // another block: no flip, no second block on the layer
            Assert.Equal((Solid, 1), (KeyAt(3, 3), At(3, 3).flipped));
            // A Challenge object tapped onto the Solid at (4, 4) must leave the Solid in place.
            Pick("btn_Challenge", Hazard);
            Tap(4, 4);
            Assert.Equal(Solid, KeyAt(4, 4));
            Assert.Empty(Errors);
        }

        [Fact]
        public void AWaypointStaysOffThePlayerAndTheGoalAndTheGoalOffAWaypoint()
        {
            OpenEditor();
            Pick("btn_Modify", Waypoint);
            // Other tests show the default player at (9, 8) and goal at (12, 8), so these two taps
            // must place no waypoint.
            Tap(9, 8);
            Tap(12, 8);
            Tap(5, 5);
            Assert.Null(At(9, 8, ContentLayer.Modifiers));
            Assert.Null(At(12, 8, ContentLayer.Modifiers));
            Assert.Equal(Waypoint, KeyAt(5, 5, ContentLayer.Modifiers));

            Pick("btn_Challenge", Goal);
            // (5, 5) holds the waypoint on the Modifiers layer, so the goal must not go there, and
            // that cell's Blocks layer stays empty.
            Tap(5, 5);
            Tap(6, 6);
            Assert.Null(At(5, 5));
            Assert.Equal(Goal, KeyAt(6, 6));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TappingAWaypointMakesItTheMasterThenTurnsIt()
        {
            OpenEditor();
            Pick("btn_Modify", Waypoint);
            Tap(5, 5);
            Tap(6, 5);
            Assert.True(IsMaster(5, 5));
            Assert.False(IsMaster(6, 5));

            // A tap on the waypoint that is not master hands it the role and takes it from (5, 5);
            // a further tap keeps it master and turns it to Ninety.
            Tap(6, 5);
            Assert.False(IsMaster(5, 5));
            Assert.True(IsMaster(6, 5));
            Tap(6, 5);
            Assert.True(IsMaster(6, 5));
            Assert.Equal(LevelObject.Rotations.Ninety, At(6, 5, ContentLayer.Modifiers).rotation);
            Assert.Empty(Errors);
        }

        [Fact]
        public void PlacingThePlayerOrTheTestStartMovesTheOneThereIs()
        {
            // Starter adds a test start at (2, 2) to the default objects, so each pick below meets
            // one already placed.
            OpenEditor(Starter((PlayTest, 2, 2)));
            Pick("btn_Challenge", PlayerKey);
            Tap(4, 3);
            Pick("btn_Challenge", PlayTest);
            Tap(5, 3);
            Engine.Step(30);

            Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
            Assert.Single(GameObject.FindGameObjectsWithTag("PlayTestStart"));
            Assert.Equal((PlayerKey, PlayTest), (KeyAt(4, 3), KeyAt(5, 3)));
            // Both old cells end empty and each tag occurs once, so the player and the test start
            // were moved, not copied; the cell (4, 3) is expected at world position (4, 3).
            Assert.Null(At(9, 8));
            Assert.Null(At(2, 2));
            Assert.Equal(new Vector3(4, 3), GameObject.FindWithTag("Player").transform.position);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ANewlyPlacedBlockEndsInItsCellSoHoldingItMovesIt()
        {
            OpenEditor();
            Pick("btn_Layout", "6 Block_NoGo");
            Tap(3, 3);
            Engine.Step(30);
            Assert.Equal(new Vector3(3, 3), At(3, 3).MyObject.transform.position);
            // Held for 35, the drag lifts the block that was just placed at (3, 3) and drops it at
            // (3, 5).
            Drag(35, (3, 3), (3, 5));
            Assert.Null(At(3, 3));
            Assert.Equal("6 Block_NoGo", KeyAt(3, 5));
            Assert.Empty(Errors);
        }

        [Fact]
        public void AfterClearAPlayerIsPlacedAnew()
        {
            OpenEditor();
            Click("btn_LevelSettings");
            Click("btn_ClearLevel");
            Click("btn_CloseLevelSettings");
            Engine.Step(40);
            Pick("btn_Challenge", PlayerKey);
            Tap(4, 3);
            Engine.Step(30);
            Assert.Equal(PlayerKey, KeyAt(4, 3));
            Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void HoldingABlockHalfASecondThenDraggingMovesItAQuickDragPaints()
        {
            OpenEditor();
            Pick("btn_Layout", "6 Block_NoGo");
            // A quick stroke (5) that starts on the Solid at (10, 7) keeps that Solid and paints
            // NoGo only into (10, 6) and (10, 5).
            Drag(5, (10, 7), (10, 6), (10, 5));
            Assert.Equal(new[] { Solid, "6 Block_NoGo", "6 Block_NoGo" }, new[] { KeyAt(10, 7), KeyAt(10, 6), KeyAt(10, 5) });

            // Held for 35, the drag moves the Solid from (8, 7) to (8, 3), and the editor is in
            // MovingObject mode afterwards.
            Drag(35, (8, 7), (8, 3));
            Assert.Null(At(8, 7));
            Assert.Equal(Solid, KeyAt(8, 3));
            Assert.Equal(new Vector3(8, 3), At(8, 3).MyObject.transform.position);
            Assert.Equal(LevelEditor.EditorMode.MovingObject, Editor.CurrentEditorMode);

            // The selection tool goes from moving back to adding, and from removing or adding to moving.
            Click("btn_Select");
            Assert.Equal(LevelEditor.EditorMode.Adding, Editor.CurrentEditorMode);
            Click("btn_Select");
            Assert.Equal(LevelEditor.EditorMode.MovingObject, Editor.CurrentEditorMode);
            // In MovingObject mode, a drag with 0 is expected to leave Solid at (11, 2), unlike
            // the painting stroke earlier in Adding mode.
            Drag(0, (11, 7), (11, 2));
            Assert.Equal(Solid, KeyAt(11, 2));
            Click("btn_Remove");
            Click("btn_Select");
            Assert.Equal(LevelEditor.EditorMode.MovingObject, Editor.CurrentEditorMode);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheLevelTabMovesACellsObjectsTogetherEachKeepingItsDrawOrder()
        {
            OpenEditor(Starter((Grass, 9, 8), ("4 Modifier_Trigger", 10, 7), (Grass, 10, 7)));
            // With notSelectableTags holding only Player, the player at (9, 8) cannot be selected,
            // while the grass sharing its cell still can.
            global::Player.Build.Set(Editor, "notSelectableTags", new[] { "Player" });
            var objects = new[] { At(10, 7), At(10, 7, ContentLayer.Modifiers), At(10, 7, ContentLayer.Decoration), At(9, 8, ContentLayer.Decoration) };
            // Distinct sortingOrders from 1 to 4 let the last assertion tell whether a move
            // reassigned any of them.
            for (int i = 0; i < objects.Length; i++) objects[i].MyObject.GetComponent<SpriteRenderer>().sortingOrder = i + 1;
            Click("btn_Level");
            Drag(0, (10, 7), (10, 3));
            Drag(0, (9, 8), (9, 3));   // the player in the cell can't be selected; the grass still moves

            Assert.Equal((Solid, "4 Modifier_Trigger", Grass), (KeyAt(10, 3), KeyAt(10, 3, ContentLayer.Modifiers), KeyAt(10, 3, ContentLayer.Decoration)));
            Assert.Equal((PlayerKey, Grass), (KeyAt(9, 8), KeyAt(9, 3, ContentLayer.Decoration)));
            Assert.Equal(new[] { 1, 2, 3, 4 }, objects.Select(o => o.MyObject.GetComponent<SpriteRenderer>().sortingOrder).ToArray());
            Assert.Empty(Errors);
        }

        [Fact]
        public void ABlockWithNoSpriteAtAllCanBePickedToAdd()
        {
            OpenEditor();
            var bare = ScriptableObject.CreateInstance<Block>();
            // The bare Block gets a prefab but no sprite, so OnSelectAddObjectClick must cope with
            // the missing sprite and still switch to Adding.
            global::Player.Build.Set(bare, "prefab", global::Player.Build.Prefab("Bare"));
            Object.FindObjectOfType<UILevelEditorMain>().OnSelectAddObjectClick(bare, ContentType.Structure);
            Assert.Equal(LevelEditor.EditorMode.Adding, Editor.CurrentEditorMode);
            Assert.Empty(Errors);
        }

        [Fact]
        public void RemoveSparesThePlayerTheTestStartAndTheLastGoal()
        {
            // With the default goal at (12, 8), this second goal makes the one at (3, 3)
            // removable, and (12, 8) is the last goal afterwards; only that removal counts in
            // objectsRemoved.
            OpenEditor(Starter((Goal, 3, 3), (PlayTest, 4, 3), (Grass, 10, 8)));
            Click("btn_Challenge");
            Click("btn_Remove");
            Tap(9, 8);
            Tap(4, 3);
            Tap(3, 3);
            Engine.Step(40);   // the removed goal is gone once its animation ends
            Tap(12, 8);
            Assert.Equal((PlayerKey, PlayTest, Goal), (KeyAt(9, 8), KeyAt(4, 3), KeyAt(12, 8)));
            Assert.Null(At(3, 3));
            Assert.Equal(1, Session.objectsRemoved);

            // The level tab removes everything in the cell.
            Click("btn_Level");
            Click("btn_Remove");
            Tap(10, 7);
            Tap(10, 8);
            Assert.Null(At(10, 7));
            Assert.Null(At(10, 8, ContentLayer.Decoration));
            Engine.Step(60);
            Assert.Single(Object.FindObjectsOfType<nl.SOLLETIX.FlippedOut.Game.ChestScript>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void RotateTurnsAQuarterOrAHalfAsTheBlockAllows()
        {
            OpenEditor(Starter((Hazard, 3, 3)));
            Click("btn_Challenge");
            Click("btn_Rotate");
            Tap(3, 3);
            Tap(9, 8);
            Engine.Step(30);   // a tab change stops running animations
            Click("btn_Layout");
            Click("btn_Rotate");
            Tap(8, 7);
            Engine.Step(30);
            // Each object was tapped once: the Hazard turned a quarter, the player at (9, 8) a
            // half, and the Solid at (8, 7) not at all.
            Assert.Equal(LevelObject.Rotations.Ninety, At(3, 3).rotation);
            Assert.Equal(LevelObject.Rotations.HundredEighty, At(9, 8).rotation);
            Assert.Equal(LevelObject.Rotations.Zero, At(8, 7).rotation);
            // Ninety shows as 270 degrees about z, a quarter turn clockwise, because Unity's
            // positive z angle turns counterclockwise; the last argument compares to one decimal
            // place.
            Assert.Equal(270f, At(3, 3).MyObject.transform.eulerAngles.z, 1);
            Assert.Empty(Errors);
        }

        [Fact]
        public void ATabShowsItsBlocksAndFadesTheOtherLayers()
        {
            OpenEditor(Starter((Waypoint, 5, 5)));
            Click("btn_Modify");
            Engine.Step(40);
            Assert.True(UI("pn_Bottom/scrollView/Viewport/Content_Interaction").gameObject.activeSelf);
            Assert.False(UI("pn_Bottom/scrollView/Viewport/Content_Structure").gameObject.activeSelf);
            // Under Modify, the Blocks layer fades to 0.6 (the Solid at (8, 7) and the goal at
            // (12, 8)), while the Modifiers layer stays at 1.
            Assert.Equal((0.6f, 0.6f, 1f), (Alpha(8, 7), Alpha(12, 8), Alpha(5, 5, ContentLayer.Modifiers)));

            Click("btn_Challenge");
            Engine.Step(40);
            // Under Challenge it is the reverse, so objects from the Layout and Challenge tabs are
            // shown or faded together on the Blocks layer.
            Assert.Equal((1f, 1f, 0.6f), (Alpha(8, 7), Alpha(12, 8), Alpha(5, 5, ContentLayer.Modifiers)));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheGridToggleAndTheBackgroundChoice()
        {
            OpenEditor();
            Assert.True(Editor.ShowGrid);
            Click("btn_Grid");
            // Each click flips the stored editor_grid preference: 0 after the first click from the
            // shown grid, 1 after the second.
            Assert.Equal(0, PlayerPrefs.GetInt("editor_grid"));
            Click("btn_Grid");
            Assert.Equal(1, PlayerPrefs.GetInt("editor_grid"));

            Click("btn_Background");
            UI("pn_Background/Backgrounds/Scroll View/Content").GetChild(2).GetComponent<Button>().onClick.Invoke();
            UI("pn_Background/Midgrounds/Scroll View/Content").GetChild(1).GetComponent<Button>().onClick.Invoke();
            Engine.Step(30);
            Click("btn_CloseBackground");
            Assert.False(UI("pn_Background").gameObject.activeSelf);
            Assert.True(Session.backgroundChanged);
            Click("btn_EditName");
            Click("btn_Save");
            var saved = LevelData.FromJSON(SavedFile(LevelEditor.CurrentLevel.ID));
            // The saved indexes match the child indexes clicked above, 2 among the backgrounds and
            // 1 among the midgrounds.
            Assert.Equal((2, 1), (saved.Background, saved.Midground));
            Assert.Empty(Errors);
        }

        [Fact]
        public void LevelSettingsResizeKeepingThePlayerRestoringTheGoalAndSetClampAndLimits()
        {
            OpenEditor();
            Click("btn_LevelSettings");
            global::Player.Program.Find<Slider>("sldr_GridWidth").value = 10;
            global::Player.Program.Find<Slider>("sldr_GridHeight").value = 10;
            global::Player.Program.Find<Toggle>("IsClampXToggle").isOn = false;   // checked: no clamping
            global::Player.Program.Find<Toggle>("LevelLimitsToggle").isOn = true;
            Click("btn_ApplyLevelSettings");
            Engine.Step(30);

            Assert.Equal((10, 10), (Grid.Width, Grid.Height));
            // The player at (9, 8) and the Solid at (8, 7) fit in 10 by 10; the goal, at x = 12,
            // falls outside a width of 10 and is expected again at (0, 1).
            Assert.Equal((PlayerKey, Goal, Solid), (KeyAt(9, 8), KeyAt(0, 1), KeyAt(8, 7)));
            Assert.Single(Object.FindObjectsOfType<nl.SOLLETIX.FlippedOut.Game.ChestScript>());
            Assert.Equal(4, Grid.GetAllObjects().Count);
            // With the X toggle off, x is clamped, while y, left untouched, is not; the limits
            // toggle turns the displayed limits on.
            Assert.Equal((true, false, true), (LevelEditor.CurrentLevel.IsClampX, LevelEditor.CurrentLevel.IsClampY, LevelEditor.CurrentLevel.AreLevelLimitsDisplayed));
            Assert.True(Session.levelOptionsApplied);
            Assert.Empty(Errors);
        }

        [Fact]
        public void OnAFirstVisitFromHomeTheEditorFindsItsOwnPlayerAndGoal()
        {
            OpenEditorFromHome();
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("Player").Length);   // the menu background's too
            Click("btn_LevelSettings");
            global::Player.Program.Find<Slider>("sldr_GridWidth").value = 25;
            global::Player.Program.Find<Slider>("sldr_GridHeight").value = 18;
            Click("btn_ApplyLevelSettings");
            Engine.Step(30);
            // After applying 25 by 18, the grid holds exactly one player and one goal; the menu
            // background's player is not among them.
            Assert.Equal((1, 1), (Grid.GetAllObjects().Count(o => o.Key.tileString == PlayerKey), Grid.GetAllObjects().Count(o => o.Key.tileString == Goal)));
            Pick("btn_Challenge", PlayerKey);
            Tap(4, 3);
            Engine.Step(30);
            Assert.Equal((PlayerKey, null), (KeyAt(4, 3), KeyAt(9, 8)));
            Assert.Empty(Errors);
        }

        [Fact]
        public void ApplyingTheSettingsAfterClearRecreatesThePlayerAndTheGoal()
        {
            OpenEditor();
            Click("btn_LevelSettings");
            Click("btn_ClearLevel");
            Click("btn_CloseLevelSettings");
            Engine.Step(40);
            Click("btn_LevelSettings");
            Click("btn_ApplyLevelSettings");
            Engine.Step(30);
            // Applying after a clear puts a new player at (0, 0) and a goal at (0, 1), and
            // pn_warpSettings is expected closed.
            Assert.Equal((PlayerKey, Goal), (KeyAt(0, 0), KeyAt(0, 1)));
            Assert.False(UI("pn_warpSettings").gameObject.activeSelf);
            Assert.Empty(Errors);
        }

        [Fact]
        public void EveryTwentyFirstReleaseSavesTheLevel()
        {
            OpenEditor();
            for (int i = 0; i < 20; i++) Tap(1, 1);
            // Twenty taps leave no file under DataPath/Levels named by the level's ID; the
            // twenty-first tap is expected to write it, holding 7 objects.
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(DataPath, "Levels", LevelEditor.CurrentLevel.ID.ToString())));
            Tap(1, 1);
            Assert.Equal(7, LevelData.FromJSON(SavedFile(LevelEditor.CurrentLevel.ID)).Objects.Length);
            Assert.Empty(Errors);
        }
    }
}
