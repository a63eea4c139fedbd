/*
 * Groups neighbouring grid cells that carry the same modifier type, using a recursive flood fill.
 * The block and decoration objects of those cells are reparented under one kinematic Rigidbody2D
 * container so they move as a single body. Link marks each modifier as linked, so a cell already
 * claimed by one group is skipped by later Setup calls and by the fill itself. Neighbour lookup
 * wraps from one edge row or column of the grid to the opposite one. When the modifier is a
 * Waypoint, the finished group and container are handed to it.
 */
using System;
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    public class CellGroup : MonoBehaviour
    {
        private Transform container;
        /// <summary>
        /// Cells in the order the flood fill linked them; the starting cell comes first.
        /// </summary>
        private readonly List<Cell> group = new List<Cell>();

        public GameObject waypoint { get; private set; }

        public void Setup(Grid grid, Vector2 position, Modifier modifier)
        {
            var cell = grid.GetCellAt(position);
            // Trigger modifiers never form a group.
            if (modifier.Type == ModifierType.Trigger) return;
            // A cell whose modifier is already linked belongs to another group, so no second
            // container is built for it.
            if (cell == null || !cell.IsValidModifier || cell.ContentOnModifierLayer.MyObject.GetComponent<Modifier>().IsLinked) return;
            
            // The fill runs before the container exists, so the group is complete before any
            // objects are reparented.
            FloodFill(grid, cell, modifier.Type);
						
            container = new GameObject("Container for: ").transform;
            container.SetParent(grid.gameObject.transform);
            container.transform.position = new Vector3(position.x, position.y);
            
            var rb2d = container.gameObject.AddComponent<Rigidbody2D>();
            // Being kinematic, the container is moved by code rather than by physics; with full
            // kinematic contacts off, it only reports contacts with dynamic bodies.
            rb2d.isKinematic = true;
            rb2d.useFullKinematicContacts = false;

            var noBlock = true;
            var noCosmetic = true;

            // The starting cell's modifier object is kept as the waypoint; the loop below destroys
            // every other modifier object in the group.
            waypoint = cell.ContentOnModifierLayer.MyObject;
            if (cell.ContentOnBlockLayer != null)
            {
                cell.ContentOnBlockLayer.MyObject.transform.SetParent(container);
                noBlock = false;
            }
            if (cell.ContentOnDecorationLayer != null)
            {
                cell.ContentOnDecorationLayer.MyObject.transform.SetParent(container);
                noCosmetic = false;
            }

            group.ForEach(gCell =>
            {
                if (gCell.ContentOnBlockLayer != null)
                {
                    gCell.ContentOnBlockLayer.MyObject.transform.SetParent(container);
                    // Blocks are raised 50 sorting orders and decorations lowered 50, so moving
                    // blocks draw above moving decorations.
                    foreach (var spriteRenderer in gCell.ContentOnBlockLayer.MyObject.GetComponentsInChildren<SpriteRenderer>()) //set the sprite sorting, so it always renders on top of walls/decos
                        spriteRenderer.sortingOrder += 50;
                    noBlock = false;
                }
                if (gCell.ContentOnDecorationLayer != null)
                {
                    gCell.ContentOnDecorationLayer.MyObject.transform.SetParent(container);
                    foreach (var spriteRenderer in gCell.ContentOnDecorationLayer.MyObject.GetComponentsInChildren<SpriteRenderer>())
                        spriteRenderer.sortingOrder -= 50;
                    noCosmetic = false;
                    // Children are walked from the last index down, and those tagged "Empty" are
                    // hidden.
                    for (var i = gCell.ContentOnDecorationLayer.MyObject.transform.childCount - 1; i >= 0; i--) {
                        if (gCell.ContentOnDecorationLayer.MyObject.transform.GetChild(i).tag == "Empty") {
                            gCell.ContentOnDecorationLayer.MyObject.transform.GetChild(i).gameObject.SetActive(false);
                        }
                    }
                }

                if (gCell.ContentOnModifierLayer.MyObject != waypoint)
                    Destroy(gCell.ContentOnModifierLayer.MyObject);
            });

            // A group of several cells with nothing to carry drops its container; a single-cell
            // group keeps its container even when it is empty.
            if (group.Count > 1 && noBlock && noCosmetic)
            {
                Destroy(container.gameObject);
                return;
            }

            if(waypoint != null)
                waypoint.GetComponent<SpriteRenderer>().enabled = false;
            // Tiling is refreshed for the grouped cells after their objects have been reparented.
            Tiling.UpdateCellGroup(grid, group);
            
            if (modifier.Type == ModifierType.Waypoint)
            {
                // This local variable hides the waypoint property; the cast relies on
                // Waypoint-typed modifiers being Waypoint instances.
                var waypoint = (Waypoint) modifier;
                waypoint.SetupMovingObjects(grid, group, cell, container);
            }
        }
        

        public void ForEachCell(Action<Cell> action)
        {
            group.ForEach(cell => action(cell));
        }
        
        public void ForEachGameObject(Action<GameObject> action)
        {
            // Acts on the container's current children, which are the reparented block and
            // decoration objects.
            foreach (Transform child in container)
            {
                action(child.gameObject);
            }
        }

        public void Link(Modifier modifier, Cell cell)
        {
            // Marking the modifier before recursing is what stops the fill from revisiting a cell
            // and looping forever.
            modifier.IsLinked = true;
            modifier.CellGroup = this;
            group.Add(cell);
        }
        

        private void FloodFill(Grid grid, Cell cell, ModifierType type)
        {
            if (cell == null || cell.ContentOnModifierLayer == null) return;

            var modifier = cell.ContentOnModifierLayer.MyObject.GetComponent<Modifier>();
            // The fill stops at any modifier that is already linked or of a different type.
            if (modifier.IsLinked || !modifier.Type.Equals(type)) return;
            
            Link(modifier, cell);

            var position = cell.ContentOnModifierLayer.MyObject.transform.position;
            var adjacent = new List<Cell>();
            // Offsets -1 and +1, each tried vertically and horizontally, give the four orthogonal
            // neighbours.
            for (var offset = -1; offset <= 1; offset += 2)
            {
                adjacent.Add(GetCellFromGrid(grid, position, offset, true));
                adjacent.Add(GetCellFromGrid(grid, position, offset, false));
            }
            adjacent.ForEach(adjacentCell =>
            {
                FloodFill(grid, adjacentCell, type);
            });
        }

        private Cell GetCellFromGrid(Grid grid, Vector3 startPosition, int gridOffset, bool vertical)
        {
            // For example, a start of (2.5, 3.5) with offset -1 vertical searches (2.5, 2.5).
            var offset = new Vector3((vertical ? 0 : gridOffset), (vertical ? gridOffset : 0), 0);
            var searchPosition = startPosition + offset;
            var cell = grid.GetCellAt(searchPosition);
            
            if (cell == null || cell.ContentOnModifierLayer == null)
            {
                if (vertical)
                {
                    // Cell centres sit half a unit inside the limits. If the direct neighbour is
                    // missing and the start lies on an edge row, the opposite edge row is searched
                    // instead. For example, with limits 0 and 10, a start at y 9.5 wraps to y 0.5.
                    if(startPosition.y == grid.WorldLimitMaxY-0.5f)
                        searchPosition.y = grid.WorldLimitMinY+0.5f;
                    else if(startPosition.y == grid.WorldLimitMinY+0.5f)
                        searchPosition.y = grid.WorldLimitMaxY-0.5f;
                }
                else
                {
                    if (startPosition.x == grid.WorldLimitMaxX-0.5f)
                        searchPosition.x = grid.WorldLimitMinX+0.5f;
                    else if (startPosition.x == grid.WorldLimitMinX+0.5f)
                        searchPosition.x = grid.WorldLimitMaxX-0.5f;
                    
                }
                // This can still return null when no cell exists there either; FloodFill ignores
                // null.
                cell = grid.GetCellAt(searchPosition);
            }

            return cell;
        }
    }
}
