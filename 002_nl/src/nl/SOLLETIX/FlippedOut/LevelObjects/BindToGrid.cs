/*
 * Keeps a moving block registered in the cell of the game's level grid that is nearest to it. Each
 * frame, once the object is more than half a tile from its recorded cell, it frees the block-layer
 * content of that cell. It then binds that content to the cell at its rounded position and
 * remembers whether the bind succeeded. Editor gizmos outline the current cell and mark the
 * attached one.
 */
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    public class BindToGrid : MonoBehaviour
    {
        /// <summary>
        /// Read from the GameController singleton on every access, so the grid is never cached.
        /// </summary>
        private Grid grid
        {
            get { return SingletonBehaviour<GameController>.Instance.LevelGrid; }
        }

        private Vector2 currentCellPos;
        private Vector2? attachedCellPos;
        private LevelObject levelObject;

        private void Start()
        {
            Init();
        }

        private void Update()
        {
            // Nothing happens until both the controller and its grid exist.
            if (!SingletonBehaviour<GameController>.Instance || !grid)
            {
                return;
            }
            BindObjectToClosestCell();
        }

        private void Init()
        {
            // The starting position counts as both the current cell and the attached cell.
            currentCellPos = transform.position;
            attachedCellPos = transform.position;
        }

        private void BindObjectToClosestCell()
        {
            //If the object moved half a tile away from the cell that it is bound to
            if (Vector2.Distance(currentCellPos, transform.position) > grid.TileSize / 2)
            {
                //If object is boundToACell free it
                if (attachedCellPos != null)
                    levelObject = grid.FreeObjectFromCell(currentCellPos, General.ContentLayer.Blocks);

                //if the object is freed
                if (levelObject != null)
                {
                    // Rounds to whole units, so a position of (3.6, 1.2) gives the cell (4, 1).
                    Vector2 currentBlockPosition =
                        new Vector2(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y));
                    currentCellPos = currentBlockPosition;

                    //Try to bind it to the new cell
                    if (grid.BindObjectToCell(levelObject, currentBlockPosition))
                    {
                        attachedCellPos = currentBlockPosition;
                    }
                    else
                    {
                        // The target layer was occupied, so the object is marked unattached and
                        // the next move does not free the cell it failed to join.
                        attachedCellPos = null;
                    }
                }
            }
        }

        private void OnDrawGizmos()
        {
            if (SingletonBehaviour<GameController>.Instance == null || grid == null)
            {
                return;
            }
            Gizmos.color = Color.blue;
            // These four lines draw the top, bottom, left and right edges of a square one tile
            // wide, centred on the current cell.
            Gizmos.DrawLine(new Vector2(currentCellPos.x - (grid.TileSize / 2), currentCellPos.y + (grid.TileSize / 2)),
                new Vector2(currentCellPos.x + (grid.TileSize / 2), currentCellPos.y + (grid.TileSize / 2)));
            Gizmos.DrawLine(new Vector2(currentCellPos.x - (grid.TileSize / 2), currentCellPos.y - (grid.TileSize / 2)),
                new Vector2(currentCellPos.x + (grid.TileSize / 2), currentCellPos.y - (grid.TileSize / 2)));
            Gizmos.DrawLine(new Vector2(currentCellPos.x - (grid.TileSize / 2), currentCellPos.y + (grid.TileSize / 2)),
                new Vector2(currentCellPos.x - (grid.TileSize / 2), currentCellPos.y - (grid.TileSize / 2)));
            Gizmos.DrawLine(new Vector2(currentCellPos.x + (grid.TileSize / 2), currentCellPos.y + (grid.TileSize / 2)),
                new Vector2(currentCellPos.x + (grid.TileSize / 2), currentCellPos.y - (grid.TileSize / 2)));
            // The sphere is drawn only while the object is bound to a cell.
            if (attachedCellPos != null)
                Gizmos.DrawSphere(attachedCellPos.Value, 0.2f);
        }
    }
}
