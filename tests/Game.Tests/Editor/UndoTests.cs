/*
 * Makes one edit of each kind in the editor, then presses undo repeatedly and checks that the
 * grid, the objects' rotation and mirroring, and the session's add and remove counters step back
 * one edit at a time, newest first. Each undo is given 40 steps to finish before the grid is
 * checked. The last test overflows the history to show that only the twenty newest edits can be
 * taken back.
 */
using nl.SOLLETIX.FlippedOut.LevelObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Editor
{
    /// <summary>The undo button: each kind of edit is taken back, newest first, up to twenty.</summary>
    public class UndoTests : EditorTestBase
    {
        /// <summary>
        /// Presses undo and steps 40 times so the restored objects are in place before the caller
        /// reads the grid.
        /// </summary>
        void Undo()
        {
            Click("btn_Undo");
            Engine.Step(40);
        }

        [Fact]
        public void UndoTakesBackEachKindOfEditNewestFirst()
        {
            OpenEditor(Starter((Hazard, 3, 3)));
            Pick("btn_Layout", Solid);
            Tap(2, 2);                                      // add
            Click("btn_Remove");
            Tap(10, 7);                                     // remove
            Engine.Step(40);
            Click("btn_Challenge");
            // Moves the hazard from (3, 3) to (5, 3); the next tap turns it to Ninety.
            Drag(0, (3, 3), (5, 3));                        // move
            Click("btn_Rotate");
            Tap(5, 3);                                      // rotate
            Engine.Step(30);
            Click("btn_LevelSettings");
            global::Player.Program.Find<Slider>("sldr_GridWidth").value = 10;
            Click("btn_ApplyLevelSettings");                // resize
            Click("btn_LevelSettings");
            Click("btn_ClearLevel");                        // remove all
            Click("btn_CloseLevelSettings");
            Engine.Step(40);
            Assert.Empty(Grid.GetAllObjects());

            Undo();
            // Undoing the clear restores the 10-wide grid's 6 objects: the objects beyond x = 9,
            // such as the goal at (12, 8) and the solid at (11, 7), were cut by the resize.
            Assert.Equal((10, 16, 6), (Grid.Width, Grid.Height, Grid.GetAllObjects().Count));
            Undo();
            Assert.Equal((21, 16), (Grid.Width, Grid.Height));
            Assert.Equal((Goal, Solid), (KeyAt(12, 8), KeyAt(11, 7)));
            // The objects restored by undoing the resize include exactly one ChestScript.
            Assert.Single(Object.FindObjectsOfType<nl.SOLLETIX.FlippedOut.Game.ChestScript>());
            Assert.Equal(LevelObject.Rotations.Ninety, At(5, 3).rotation);
            Undo();
            Assert.Equal(LevelObject.Rotations.Zero, At(5, 3).rotation);
            Undo();
            Assert.Equal((Hazard, null), (KeyAt(3, 3), KeyAt(5, 3)));
            int removed = Session.objectsRemoved;
            Undo();
            Assert.Equal(Solid, KeyAt(10, 7));
            // Restoring the removed solid takes one off the removal count.
            Assert.Equal(removed - 1, Session.objectsRemoved);   // the object is back: one removal fewer
            Undo();
            Assert.Null(At(2, 2));
            Assert.Equal(0, Session.objectsAdded);   // the add is undone
            // Undoing the first edit, the added solid, leaves the starter's 7 objects plus the
            // hazard, 8 in all, and the grid holds no extra child objects.
            Assert.Equal(8, Grid.GetAllObjects().Count);
            Assert.Equal(8, Grid.transform.childCount);
            Assert.Empty(Errors);
        }

        [Fact]
        public void UndoOfAFlipAndOfRemovingAFlippedBlockKeepsItsMirroring()
        {
            OpenEditor();
            Pick("btn_Layout", Solid);
            // Tapping the starter's solid at (10, 7) with the solid tool flips it, and that
            // flipped solid is then removed.
            Tap(10, 7);
            Click("btn_Remove");
            Tap(10, 7);
            Engine.Step(40);

            Undo();
            // The first undo brings the block back still flipped, with its x scale at -1, and the
            // second undoes the flip itself.
            Assert.Equal(1, At(10, 7).flipped);
            Assert.Equal(-1f, At(10, 7).MyObject.transform.localScale.x);
            Undo();
            Assert.Equal(0, At(10, 7).flipped);
            Assert.Equal(1f, At(10, 7).MyObject.transform.localScale.x);
            Assert.Empty(Errors);
        }

        [Fact]
        public void UndoOfAMoveLeavesTheSessionsCounts()
        {
            OpenEditor();
            Click("btn_Challenge");
            Drag(0, (9, 8), (5, 3));
            Undo();
            Assert.Equal(PlayerKey, KeyAt(9, 8));
            // A move neither adds nor removes objects, so its undo leaves both counters at 0.
            Assert.Equal((0, 0), (Session.objectsAdded, Session.objectsRemoved));
            Assert.Empty(Errors);
        }

        [Fact]
        public void UndoKeepsTheLastTwentyEdits()
        {
            OpenEditor();
            Pick("btn_Layout", Solid);
            for (int x = 0; x < 21; x++) Tap(x, 0);
            // Of the 21 placements, only the last twenty are kept: 25 undos remove (20, 0) down to
            // (1, 0), and the solid at (0, 0) stays.
            for (int i = 0; i < 25; i++) Click("btn_Undo");
            Engine.Step(40);
            Assert.Equal(Solid, KeyAt(0, 0));
            Assert.Null(At(1, 0));
            Assert.Empty(Errors);
        }
    }
}
