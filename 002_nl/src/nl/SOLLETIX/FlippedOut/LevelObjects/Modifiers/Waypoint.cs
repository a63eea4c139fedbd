/*
 * Links waypoint modifiers on the grid into groups and prepares the blocks that these groups move.
 * InitFromGrid flood-fills outward from one waypoint through same-type neighbours above, below,
 * left and right, wrapping across the grid's edges, and marks every waypoint it reaches as linked.
 * SetupMovingObjects gives each cell's block-layer object a kinematic Rigidbody2D. It then strips
 * every body except the container's own and adds Warp and MovingObject to the container, so the
 * group moves and wraps as one. MovingObject later reads these same waypoints from each cell's
 * modifier layer to choose its direction.
 */
namespace nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers {
    using System.Collections.Generic;
    using UnityEngine;
    using nl.SOLLETIX.Utils.Behaviours;
    using nl.SOLLETIX.Utils.Enums;
    using nl.SOLLETIX.FlippedOut.Game;

    public class Waypoint : Modifier {
        #region Variables

        [SerializeField] private Sprite spr_Master;
        [SerializeField] private Sprite spr_Child;

        /// <summary>
        /// Visit flag for FloodFill. It is set on entry so that cycles stop, and InitFromGrid
        /// clears it again once the fill returns.
        /// </summary>
        private bool IsChecked;
        private Grid localGrid;
        private SpriteRenderer spriteRenderer;

        #endregion

        // Properties
        public Vector2 Direction {
            // The direction is the waypoint's up axis, and MovingObject adopts it when a block
            // reaches the waypoint. Setting it rotates the waypoint; for example, (1,0) turns up
            // to point along +X.
            get { return transform.up; }
            set { transform.up = value; }
        }

        // Methods

        private void Awake() {
            // The renderer must be fetched before SetMaster, because SetMaster swaps its sprite to
            // match IsMaster.
            this.spriteRenderer = GetComponent<SpriteRenderer>();
            this.SetMaster(this.IsMaster);
            this.Type = ModifierType.Waypoint;
        }

        /// <summary>
        /// Only the cell's block-layer object is prepared. A cell with no content or no object is
        /// skipped, and objects tagged Player or Empty are left untouched.
        /// </summary>
        public void SetupMovingObject(Grid grid, Cell cell, bool master) {
            var content = cell.ContentOnBlockLayer;
            if (content == null) { return; }

            var gameObject = content.MyObject;
            if (gameObject == null) { return; }

            if (!gameObject.tag.Equals("Player") && !gameObject.tag.Equals("Empty")) {
                var bindToGrid = gameObject.AddComponent<BindToGrid>();

                // Enemy and NoGoBlock keep their tags; every other prepared object is retagged
                // PhysicsMover.
                if (!gameObject.tag.Equals("Enemy") && !gameObject.tag.Equals("NoGoBlock"))
                    gameObject.tag = "PhysicsMover";
                var rigidbody = gameObject.GetComponent<Rigidbody2D>();
                if (rigidbody == null) {
                    rigidbody = gameObject.AddComponent<Rigidbody2D>();
                }

                // A kinematic body is moved by script rather than by forces. With full kinematic
                // contacts off, its contacts with other kinematic or static bodies are not
                // reported.
                rigidbody.isKinematic = true;
                rigidbody.useFullKinematicContacts = false;
            }
        }

        public void SetupMovingObjects(Grid grid, List<Cell> cells, Cell cell, Transform container) {
            cells.ForEach(gCell => SetupMovingObject(grid, gCell, cell == gCell));

            // GetComponentInChildren<Transform>() returns the container's own Transform, and
            // iterating a Transform visits only its direct children. So only top-level Empty
            // placeholders are removed.
            foreach (Transform child in container.GetComponentInChildren<Transform>()) {
                if (child.tag == "Empty") {
                    Destroy(child.gameObject);
                }
            }

            // Warp needs the grid to wrap the container and to size its edge copies. MovingObject
            // gets the cell group and grid so it can read the waypoints under its position.
            container.gameObject.AddComponent<Warp>().SetGrid(grid);
            container.gameObject.AddComponent<MovingObject>().SetCellGroup(CellGroup, grid, container.transform);

            Rigidbody2D masterRigid = container.GetComponent<Rigidbody2D>();

            // Only the container's Rigidbody2D survives, so the children move as colliders of one
            // body. For example, three prepared blocks lose their three bodies and the container
            // keeps its own.
            foreach (var child in container.GetComponentsInChildren<Rigidbody2D>()) {
                if (child != masterRigid) {
                    Destroy(child);
                }
            }

            this.localGrid = grid;
        }

        /// <summary>
        /// Recursive depth-first fill. It returns the start waypoint plus every unchecked same-type
        /// waypoint reachable from it. It returns an empty list if the start is null, already
        /// checked or of another type.
        /// </summary>
        private List<Waypoint> FloodFill(Grid grid, Waypoint wp, ModifierType type) {
            var wps = new List<Waypoint>();

            var start = wp;

            if (start == null || start.IsChecked || !start.Type.Equals(type)) { return wps; }

            wps.Add(start);
            start.IsLinked = true;
            start.IsChecked = true;

            var currentpos = start.transform.position;

            // i takes the values -1 and +1 and j picks the axis, so the four passes test x-1, y-1,
            // x+1 and y+1 around the current centre.
            for (int i = -1; i <= 1; i += 2) {
                var pos = Vector2.zero;
                for (int j = 0; j <= 1; j++) {

                    Color debugColor = Color.white;

                    pos.x = j == 0 ? currentpos.x + i : currentpos.x;
                    pos.y = j == 1 ? currentpos.y + i : currentpos.y;

                    var waypoint = Waypoint.GetWaypoint(grid, pos);

                    if (waypoint == null) {
                        // When no waypoint sits next door, the search wraps only if the current
                        // centre is exactly half a unit inside the matching limit. For example,
                        // with WorldLimitMaxY at 5, a waypoint at y 4.5 looking up checks y =
                        // WorldLimitMinY + 0.5 instead.
                        if (pos.y != currentpos.y) {
                            if (currentpos.y == grid.WorldLimitMaxY - .5f) {
                                waypoint = Waypoint.GetWaypoint(grid, new Vector2(pos.x, grid.WorldLimitMinY + .5f));
                            }
                            else if (currentpos.y == grid.WorldLimitMinY + .5f) {
                                waypoint = Waypoint.GetWaypoint(grid, new Vector2(pos.x, grid.WorldLimitMaxY - .5f));
                            }

                            // A neighbour reached by wrapping is tinted red when the wrap goes top
                            // to bottom and blue when it goes side to side.
                            if (waypoint) {
                                debugColor = Color.red;
                            }
                        }
                        else {
                            if (currentpos.x == grid.WorldLimitMaxX - .5f) {
                                waypoint = Waypoint.GetWaypoint(grid, new Vector2(grid.WorldLimitMinX + .5f, pos.y));
                            }
                            else if (currentpos.x == grid.WorldLimitMinX + .5f) {
                                waypoint = Waypoint.GetWaypoint(grid, new Vector2(grid.WorldLimitMaxX - .5f, pos.y));
                            }

                            if (waypoint) {
                                debugColor = Color.blue;
                            }
                        }
                    }

                    if (waypoint != null) {
                        // The tint is applied after the recursive call, which has already marked
                        // that neighbour as checked and linked.
                        this.FloodFill(grid, waypoint, type).ForEach(c => wps.Add(c));

                        if (debugColor != Color.white) {
                            waypoint.spriteRenderer.color = debugColor;
                        }
                    }
                }
            }

            return wps;
        }

        /// <summary>
        /// With no target, this waypoint's own flag and sprite change. Given a target, that
        /// waypoint changes instead, but it takes the sprites assigned to this one.
        /// </summary>
        public void SetMaster(bool isMaster, Waypoint wp = null) {
            if (wp == null) {
                this.IsMaster = isMaster;
                this.spriteRenderer.sprite = isMaster ? this.spr_Master : this.spr_Child;
            }
            else {
                wp.IsMaster = isMaster;
                wp.spriteRenderer.sprite = isMaster ? this.spr_Master : this.spr_Child;
            }
        }

        /// <summary>
        /// Everything reached is marked linked and then unchecked again, so a later fill from
        /// another waypoint can walk the same group.
        /// </summary>
        public void InitFromGrid(Grid grid) {
            this.FloodFill(grid, this, this.Type)
                .ForEach(wp => {
                    wp.IsLinked = true;
                    wp.IsChecked = false;
                });
        }

        /// <summary>
        /// Returns null when the cell is missing, when it is not flagged as a valid modifier, or
        /// when its modifier-layer object carries no Waypoint.
        /// </summary>
        private static Waypoint GetWaypoint(Grid grid, Vector2 pos) {
            var cell = grid.GetCellAt(pos);

            if (cell == null || !cell.IsValidModifier) {
                return null;
            }

            return cell.ContentOnModifierLayer.MyObject.GetComponent<Waypoint>();
        }

        private static Waypoint[] GetNeighbours(Grid grid, Vector2 pos) {
            var retVal = new List<Waypoint>();
            var offset = 0.5f;
            var p = pos;
            for (int i = -1; i <= -1; i += 2) {
                for (int j = 0; j <= 1; j++) {
                    p.x = j == 0 ? pos.x + 1 : pos.y;
                    p.y = j == 1 ? pos.x : pos.y + 1;

                    var waypoint = Waypoint.GetWaypoint(grid, p);

                    if (waypoint == null) {
                        if (p.y != pos.y) {
                            if (pos.y == grid.WorldLimitMaxY - offset) {
                                p.y = grid.WorldLimitMinY + offset;
                            }
                            else if (pos.y == grid.WorldLimitMinY + offset) {
                                p.y = grid.WorldLimitMaxY - offset;
                            }
                        }
                        else if (pos.x == grid.WorldLimitMaxX - offset) {
                            p.x = grid.WorldLimitMinX + offset;
                        }
                        else if (pos.x == grid.WorldLimitMinX + offset) {
                            p.x = grid.WorldLimitMaxX - offset;
                        }
                        waypoint = Waypoint.GetWaypoint(grid, p);
                    }

                    if (waypoint) {
                        retVal.Add(waypoint);
                    }
                }
            }

            // These four direct lookups add the waypoints above, below, right and left, in that
            // order, without any wrapping.
            var wp = Waypoint.GetWaypoint(grid, new Vector2(pos.x, pos.y + 1));
            if (wp != null) {
                retVal.Add(wp);
            }

            wp = Waypoint.GetWaypoint(grid, new Vector2(pos.x, pos.y - 1));
            if (wp != null) {
                retVal.Add(wp);
            }

            wp = Waypoint.GetWaypoint(grid, new Vector2(pos.x + 1, pos.y));
            if (wp != null) {
                retVal.Add(wp);
            }

            wp = Waypoint.GetWaypoint(grid, new Vector2(pos.x - 1, pos.y));
            if (wp != null) {
                retVal.Add(wp);
            }

            return retVal.ToArray();
        }
    }
}
