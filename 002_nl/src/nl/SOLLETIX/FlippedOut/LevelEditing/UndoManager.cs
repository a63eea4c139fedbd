/*
 * Records level editor edits as snapshots of cells paired with their grid positions, and undoes
 * the newest one by writing those snapshots back into the grid. Every public Add method builds a
 * list of (snapshot, position) pairs and passes it through AddMulticellAction to AddToUndoList,
 * which keeps at most undoLength entries. Remove all and resize store a snapshot of every cell,
 * with its array indices as its position. UndoLastAction picks a restore path by action type,
 * refreshes the sprites at every stored position, then drops the entry. The snapshots are what
 * gets restored, so callers must take them before they apply the edit.
 */
using System.Collections.Generic;
using System.Linq;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{

    public class UndoManager
    {
        /// <summary>
        /// Kinds of recorded edit. Add through Flip are restored cell by cell; RemoveAll and Resize
        /// rebuild the whole grid.
        /// </summary>
        internal enum EditorAction
        {
            Add,
            Remove,
            Move,
            Rotate,
            Flip,
            RemoveAll,
            Resize
        }

        /// <summary>
        /// One undo entry: its type and the snapshots with their grid positions. A Move holds two
        /// pairs (source and destination), and a grid change holds one pair for every cell.
        /// </summary>
        internal struct Action
        {
            internal EditorAction ActionType;
            internal List<KeyValuePair<Cell, Vector2>> Cells;
        }

        /// <summary>
        /// Ordered oldest first, so the newest entry is always at the end.
        /// </summary>
        private readonly List<Action> undoList;
        /// <summary>
        /// Maximum number of entries kept; once it is reached, each new entry evicts the oldest.
        /// </summary>
        private readonly int undoLength;
        private readonly Grid grid;

        public UndoManager(Grid grid, int undoLength)
        {
            this.grid = grid;
            this.undoLength = undoLength;
            undoList = new List<Action>();
        }

        /// <summary>
        /// The i-th backup cell pairs with the i-th position. On a length mismatch it throws before
        /// anything is recorded. All pairs go into one entry, so a single undo reverts the whole
        /// batch.
        /// </summary>
        public void AddMultipleAddActions(Cell[] backupCells, Vector2[] cellPositions)
        {
            if (!backupCells.Length.Equals(cellPositions.Length))
            {
                throw new System.InvalidOperationException("Array lengths must match");
            }
            // The indexed Select zips the two arrays into pairs.
            AddMulticellAction(EditorAction.Add,
                backupCells.Select((t, i) => new KeyValuePair<Cell, Vector2>(t, cellPositions[i])).ToList());
        }

        /// <summary>
        /// Same pairing as AddMultipleAddActions, but stored as one Rotate entry.
        /// </summary>
        public void AddMultipleRotationActions(Cell[] backupCells, Vector2[] cellPositions)
        {
            if (!backupCells.Length.Equals(cellPositions.Length))
            {
                throw new System.InvalidOperationException("Array lenghts must match");
            }
            
            AddMulticellAction(EditorAction.Rotate,
                backupCells.Select((t, i) => new KeyValuePair<Cell, Vector2>(t, cellPositions[i])).ToList());
        }

        /// <summary>
        /// Same pairing, stored as one Remove entry.
        /// </summary>
        public void AddMultipleRemoveActions(Cell[] backupCells, Vector2[] cellPositions)
        {
            if (!backupCells.Length.Equals(cellPositions.Length))
            {
                throw new System.InvalidOperationException("Array lengths must match");
            }
            AddMulticellAction(EditorAction.Remove,
                backupCells.Select((t, i) => new KeyValuePair<Cell, Vector2>(t, cellPositions[i])).ToList());
        }

        public void AddAddAction(Cell backupCell, Vector2 gridPosition)
        {
            AddSingleCellAction(EditorAction.Add, backupCell, gridPosition);
        }

        /// <summary>
        /// Both cells of a move are stored in one entry, so an undo restores the source and the
        /// destination together.
        /// </summary>
        public void AddMoveAction(Cell backupCellFrom, Vector2 fromPosition, Cell backupCellTo, Vector2 toPosition)
        {
            List<KeyValuePair<Cell, Vector2>> cells = new List<KeyValuePair<Cell, Vector2>>
            {
                new KeyValuePair<Cell, Vector2>(backupCellFrom, fromPosition),
                new KeyValuePair<Cell, Vector2>(backupCellTo, toPosition)
            };
            AddMulticellAction(EditorAction.Move, cells);
        }

        public void AddRotateAction(Cell backupCell, Vector2 gridPosition)
        {
            AddSingleCellAction(EditorAction.Rotate, backupCell, gridPosition);
        }

        public void AddFlipAction(Cell backupCell, Vector2 gridPosition)
        {
            AddSingleCellAction(EditorAction.Flip, backupCell, gridPosition);
        }

        public void AddRemoveAction(Cell backupCell, Vector2 gridPosition)
        {
            AddSingleCellAction(EditorAction.Remove, backupCell, gridPosition);
        }

        /// <summary>
        /// Snapshots the whole grid; it must be called before the grid is cleared.
        /// </summary>
        public void AddRemoveAllAction()
        {
            AddGridChangeAction(EditorAction.RemoveAll, grid.GetCopy());
        }

        /// <summary>
        /// Snapshots the grid before resizing; RestoreSize later derives the old dimensions from
        /// the largest stored indices.
        /// </summary>
        public void AddResizeAction()
        {
            AddGridChangeAction(EditorAction.Resize, grid.GetCopy());
        }

        /// <summary>
        /// Undoes the last change that was made in the editor
        /// </summary>
        public void UndoLastAction()
        {
            //Return if there are no actions to Undo
            if (undoList.Count.Equals(0))
            {
                // With an empty list nothing is restored and no undo sound plays.
                return;
            }

            //Get last used action and the state of the cell before it was used
            Action lastUsedAction = undoList[undoList.Count - 1];

            switch (lastUsedAction.ActionType)
            {
                //When the last action was an Add/Delete/Move/Rotate/Flip
                case EditorAction.Add:
                case EditorAction.Remove:
                case EditorAction.Move:
                case EditorAction.Rotate:
                case EditorAction.Flip:
                    // Each stored cell is restored at its own position; the action type is passed
                    // so that only add and remove undos change the session counts.
                    foreach (var keyValuePair in lastUsedAction.Cells)
                    {
                        RestoreCell(keyValuePair.Key, keyValuePair.Value, lastUsedAction.ActionType);
                    }
                    break;
                //When the last action was a remove all
                case EditorAction.RemoveAll:
                    RestoreGrid(lastUsedAction.Cells);
                    break;
                case EditorAction.Resize:
                    // The old size comes back first, so that every stored position exists before
                    // RestoreGrid recreates the objects.
                    RestoreSize(lastUsedAction.Cells);
                    RestoreGrid(lastUsedAction.Cells);
                    break;
            }

            foreach (KeyValuePair<Cell, Vector2> keyValuePair in lastUsedAction.Cells)
            {
                // Refreshes the block sprite at every stored position, including every cell of a
                // grid-wide undo, using the level editor's grid.
                Tiling.UpdateBlockSprite(SingletonBehaviour<LevelEditor>.Instance.Grid, keyValuePair.Value, true);
            }

            //Remove the undone action
            undoList.RemoveAt(undoList.Count - 1);
            // The entry is removed and the sound played only after the restore has run.
            SingletonBehaviour<AudioManager>.Instance.PlayOneShotUndo();
        }

        /// <summary>
        /// Adds an action to the list, used for simple single cell edits like delete,add,rotate etc..
        /// </summary>
        /// <param name="actionType">Which actionType</param>
        /// <param name="backupCell">The copy from the cell</param>
        /// <param name="position">The position in the grid of the cell</param>
        private void AddSingleCellAction(EditorAction actionType, Cell backupCell, Vector2 position)
        {
            List<KeyValuePair<Cell, Vector2>> cellList = new List<KeyValuePair<Cell, Vector2>>
            {
                new KeyValuePair<Cell, Vector2>(backupCell, position)
            };
            // A single-cell edit is stored as a one-pair list, so undo treats it the same way as a
            // batch.
            AddMulticellAction(actionType, cellList);
        }


        /// <summary>
        /// Adds an action to the list, used for multi-cell edits like remove all
        /// </summary>
        /// <param name="actionType">Which actionType</param>
        /// <param name="backupList">The copy from the cell</param>
        private void AddMulticellAction(EditorAction actionType, List<KeyValuePair<Cell, Vector2>> backupList)
        {
            Action action = new Action
            {
                ActionType = actionType,
                Cells = backupList
            };
            AddToUndoList(action);
        }
        
        /// <summary>
        /// Registers a complete grid change.
        /// </summary>
        /// <param name="actionType">Which actiontype</param>
        /// <param name="gridCopy">The Copy of the grid</param>
        private void AddGridChangeAction(EditorAction actionType, Cell[,] gridCopy)
        {
            List<KeyValuePair<Cell, Vector2>> cells = new List<KeyValuePair<Cell, Vector2>>();
            // The first array dimension becomes x and the second becomes y. A 3 by 2 grid gives
            // six pairs, from (0,0) to (2,1).
            for (int i = 0; i < gridCopy.GetLength(0); i++)
            {
                for (int j = 0; j < gridCopy.GetLength(1); j++)
                {
                    cells.Add(new KeyValuePair<Cell, Vector2>(gridCopy[i, j], new Vector2(i,j)));
                }
            }
            AddMulticellAction(actionType, cells);
        }
        
        /// <summary>
        /// Adds an action to the Undolist
        /// </summary>
        /// <param name="action">Action to add</param>
        private void AddToUndoList(Action action)
        {
            // With undoLength 3 and three entries stored, adding a fourth first removes the one at
            // index 0.
            if (undoList.Count >= undoLength)
            {
                undoList.RemoveAt(0);
            }

            undoList.Add(action);
        }
        
        /// <summary>
        /// Restores a cell to its previous state
        /// </summary>
        /// <param name="previousState">The state of the cell</param>
        /// <param name="cellPosition">The position of the cell in the grid</param>
        /// <param name="actionType">The undone action; only undoing an add or a remove changes the session's counts</param>
        private void RestoreCell(Cell previousState, Vector2 cellPosition, EditorAction actionType)
        {
            // A null snapshot leaves the cell and the session counts untouched.
            if (previousState == null)
            {
                return;
            }

            Cell cellToBeRestored = grid.GetCellAt(cellPosition);
            
            // Counts the objects now in the cell before it is emptied, so the difference from the
            // snapshot can be measured.
            int objectsOriginallyInCell = 0;
            foreach (LevelObject levelObject in cellToBeRestored.CellContent)
            {
                if (levelObject != null)
                {
                    objectsOriginallyInCell++;
                }
            }
            
            // Clears all three layers before the snapshot is rebuilt, so nothing from after the
            // edit survives.
            cellToBeRestored.EmptyCell();

            foreach (LevelObject levelObject in previousState.CellContent)
            { 
                if (levelObject != null)
                {
                    grid.CreateLevelObject(levelObject, cellPosition);
                    // Each recreated object lowers the count, leaving the number of current
                    // objects minus the number restored.
                    objectsOriginallyInCell--;
                }
            }

            if (actionType != EditorAction.Add && actionType != EditorAction.Remove)
            {
                return;
            }

            // Undoing an add (1 object now, empty snapshot) gives 1, so objectsAdded drops by 1.
            // Undoing a remove (empty now, 1 in snapshot) gives -1, and adding it lowers
            // objectsRemoved by 1. A result of zero adds nothing.
            if (objectsOriginallyInCell > 0)
            {
                SingletonBehaviour<LevelTesting>.Instance.Session.objectsAdded -= objectsOriginallyInCell;
            } else {
                SingletonBehaviour<LevelTesting>.Instance.Session.objectsRemoved += objectsOriginallyInCell;
            }
        }

        /// <summary>
        /// Restores the grid back to the state before 'RemoveAll' was previously used
        /// </summary>
        private void RestoreGrid(IEnumerable<KeyValuePair<Cell, Vector2>> cellBackup)
        {
            // Clears the entire grid, then recreates every non-null object from each snapshot at
            // its stored indices.
            grid.Clear();
            foreach (KeyValuePair<Cell, Vector2> cellBackupValue in cellBackup)
            {
                foreach (LevelObject levelObject in cellBackupValue.Key.CellContent)
                {
                    if (levelObject != null)
                    {
                        grid.CreateLevelObject(levelObject, cellBackupValue.Value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Derives the dimensions from the largest stored x and y. Indices up to (4,2) give
        /// ResizeGrid(5,3); an empty list gives 1 by 1.
        /// </summary>
        private void RestoreSize(IEnumerable<KeyValuePair<Cell, Vector2>> cellBackup)
        {
            int maxX = 0;
            int maxY = 0;
            
            foreach (KeyValuePair<Cell,Vector2> cellBackupValue in  cellBackup)
            {
                if (cellBackupValue.Value.x > maxX)
                {
                    maxX = (int)cellBackupValue.Value.x;
                }

                if (cellBackupValue.Value.y > maxY)
                {
                    maxY = (int) cellBackupValue.Value.y;
                }
            }
            
            grid.ResizeGrid(maxX+1, maxY+1);
        }

        /// <summary>
        /// With no entries it returns a default Action, whose ActionType is Add (the first enum
        /// value) and whose Cells list is null.
        /// </summary>
        internal Action GetLastAction()
        {
            if (undoList.Count == 0)
            {
                return new Action();
            }
            return undoList[undoList.Count - 1];
        }
    }
}
