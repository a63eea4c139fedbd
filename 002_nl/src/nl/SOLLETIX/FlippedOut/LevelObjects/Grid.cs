/*
 * Keeps a level's tiles in a two-dimensional array of Cell objects indexed [x, y], with each cell
 * centred on integer world coordinates and TileSize wide. LoadGrid builds a grid through
 * CreateGrid. CreateGrid runs Awake and then Reset, which fills every slot with a new Cell.
 * LoadGrid then spawns each saved object through CreateLevelObject, which instantiates the prefab
 * under the grid, registers it in the cell at its position and enables its behaviours across the
 * following frames. Large sprites near an edge get wrapped clones on the opposite side. Queries,
 * removals and resizes all work on the same cells array, so it must be set before any member that
 * reads Width or Height.
 */
using System;
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    public class Grid : MonoBehaviour
    {
        /// <summary>
        /// The first dimension is columns (x) and the second is rows (y). Initialize and ResizeGrid
        /// leave a Cell in every slot, and GetAllObjects, Clear and GetCopy read every slot.
        /// </summary>
        private Cell[,] cells;

        public Vector2 Dimensions
        {
            get { return new Vector2(Width, Height); }
        }

        public int Width
        {
            // Width and Height read the array lengths, so they need cells to be set first.
            get { return cells.GetLength(0); }
        }

        public int Height
        {
            get { return cells.GetLength(1); }
        }

        /// <summary>
        /// Edges lie half a tile outside the cell centres: with Width 10 and TileSize 1, x runs
        /// from -0.5 to 9.5.
        /// </summary>
        public float WorldLimitMaxX
        {
            get { return Width * TileSize - TileRadius; }
        }

        public float WorldLimitMinX
        {
            get { return 0 - TileRadius; }
        }

        public float WorldLimitMaxY
        {
            get { return Height * TileSize - TileRadius; }
        }

        public float WorldLimitMinY
        {
            get { return 0 - TileRadius; }
        }

        /// <summary>
        /// Set to 1 in Awake; its setter is private and this class sets it nowhere else.
        /// </summary>
        public float TileSize { get; private set; }
        public float TileRadius { get { return TileSize / 2; } }

        /// <summary>
        /// AddComponent runs Awake first, so TileSize is already set when Reset fills the cells.
        /// </summary>
        public static Grid CreateGrid(int width, int height, string name)
        {
            Grid newGrid = new GameObject().AddComponent<Grid>();
            newGrid.name = name;
            newGrid.Reset(width, height);
            return newGrid;
        }

        /// <summary>
        /// Each entry's Value holds the object's x and y cell position. With createTemps, sprites
        /// wider or taller than Tiling.BIG_SPRITE_SIZE_CAP get wrapped clones. Modifiers start as
        /// non-master, and a Waypoint becomes master only if its position is listed in
        /// data.Masters.
        /// </summary>
        public static Grid LoadGrid(LevelData data, string name, bool createTemps = false)
        {
            Grid levelGrid = CreateGrid(data.Width, data.Height, name);

            foreach (var obj in data.Objects)
            {
                var pos = new Vector2(obj.Value[0], obj.Value[1]);
                // An object without a tile string creates nothing, so there is nothing to place.
                if (levelGrid.CreateLevelObject(obj.Key, pos) == null)
                    continue;
                Tiling.UpdateBlockSprite(levelGrid, pos, true);

                var cell = levelGrid.GetCellAt(pos);
                // The size is in world units, and reading it needs a SpriteRenderer on the spawned
                // object or one of its children.
                var size = obj.Key.MyObject.GetComponentInChildren<SpriteRenderer>().sprite.bounds.size;

                if (createTemps && (size.x > Tiling.BIG_SPRITE_SIZE_CAP || size.y > Tiling.BIG_SPRITE_SIZE_CAP))
                    HandleBigCosmeticCutoffs(obj.Key, pos, data, levelGrid,
                        obj.Key.MyObject.GetComponentInChildren<SpriteRenderer>().sprite);

                // This reads whatever sits on the cell's modifier layer, not only the object just
                // placed, so every entry at a position that holds a modifier runs the steps below.
                if (cell.ContentOnModifierLayer?.MyObject.GetComponent<Modifiers.Modifier>() == null)
                    continue;

                cell.ContentOnModifierLayer.MyObject.GetComponent<Modifiers.Modifier>().IsMaster = false;

                var modifier = cell.ContentOnModifierLayer.MyObject.GetComponent<Modifiers.Modifier>();

                if (!modifier)
                    continue; //Possible NPE after loading as a campaign level
                switch (modifier.Type)
                {
                    case Modifiers.ModifierType.Waypoint:
                        var wp = (Modifiers.Waypoint)modifier;
                        wp.SetMaster(false);
                        // Example: if Masters contains (3, 4), only the waypoint at (3, 4) ends up
                        // as master, and every other waypoint stays non-master.
                        foreach (var master in data.Masters)
                            if (master == pos)
                                wp.SetMaster(true);
                        // Waypoint sprites stay visible only in test levels, or when no
                        // LevelHolder exists.
                        if (LevelHolder.Instance &&
                            LevelHolder.Instance.LevelType != LevelHolder.LEVEL_TYPE.TEST)
                            wp.GetComponent<SpriteRenderer>().enabled = false;
                        break;
                }
            }

            return levelGrid;
        }

        //Adds a clone of the object at the other side of the level.
        private static void HandleBigCosmeticCutoffs(LevelObject obj, Vector3 pos, LevelData data, Grid grid, Sprite sprite)
        {
            // Converts the sprite's pixel rectangle to world units: a 300 x 100 pixel sprite at
            // 100 pixels per unit spans 3 x 1.
            var spriteRect = new Rect(0, 0, sprite.textureRect.width / sprite.pixelsPerUnit,
                sprite.textureRect.height / sprite.pixelsPerUnit);
            // May be null. When it is set, each copy loses its Mushroom component and is added to
            // the original's warpFakeMushrooms list instead.
            var mushroom = obj.MyObject.GetComponentInChildren<Mushroom>();
            var copies = new List<GameObject>();
            var width = spriteRect.width;
            var height = spriteRect.height;
            // A quarter turn swaps the footprint, so a 3 x 1 sprite rotated Ninety counts as 1
            // wide and 3 tall.
            if (obj.rotation == LevelObject.Rotations.Ninety ||
                obj.rotation == LevelObject.Rotations.TwoHundredSeventy)
            {
                width = spriteRect.height;
                height = spriteRect.width;
            }

            // Near the right edge: with data.Width 20 and a footprint 3 wide, any x of 17 or more
            // qualifies, and x = 18 gives a copy at -2, one level width to the left.
            if (pos.x >= data.Width - width)
            {
                var leftCopy = Instantiate(obj.MyObject);
                leftCopy.transform.position = new Vector3(-data.Width + pos.x, pos.y);
                leftCopy.transform.rotation = obj.MyObject.transform.rotation;
                // Each copy becomes a child of the original at the end, so destroying the
                // original also removes its copies.
                copies.Add(leftCopy);
                // Each copy is tagged "Empty" instead of keeping the tag it cloned from the
                // original.
                leftCopy.tag = "Empty";
                if (mushroom)
                {
                    Destroy(leftCopy.GetComponentInChildren<Mushroom>());
                    mushroom.warpFakeMushrooms.Add(leftCopy);
                }

                // A corner copy follows the same vertical and rotation tests as the straight
                // vertical copies further down.
                if (pos.y > data.Height - height && obj.rotation != LevelObject.Rotations.HundredEighty)
                {
                    var lowerLeftCopy = Instantiate(obj.MyObject);
                    lowerLeftCopy.transform.position = new Vector3(-data.Width + pos.x, -data.Height + pos.y);
                    lowerLeftCopy.transform.rotation = obj.MyObject.transform.rotation;
                    copies.Add(lowerLeftCopy);
                    lowerLeftCopy.tag = "Empty";
                    if (mushroom)
                    {
                        Destroy(lowerLeftCopy.GetComponentInChildren<Mushroom>());
                        mushroom.warpFakeMushrooms.Add(lowerLeftCopy);
                    }
                }
                else if (pos.y < height && obj.rotation != LevelObject.Rotations.Zero)
                {
                    var upperLeftCopy = Instantiate(obj.MyObject);
                    upperLeftCopy.transform.position = new Vector3(-data.Width + pos.x, data.Height + pos.y);
                    upperLeftCopy.transform.rotation = obj.MyObject.transform.rotation;
                    copies.Add(upperLeftCopy);
                    upperLeftCopy.tag = "Empty";
                    if (mushroom)
                    {
                        Destroy(upperLeftCopy.GetComponentInChildren<Mushroom>());
                        mushroom.warpFakeMushrooms.Add(upperLeftCopy);
                    }
                }
            }
            else if (pos.x <= width)
            {
                var rightCopy = Instantiate(obj.MyObject);
                rightCopy.transform.position = new Vector3(data.Width + pos.x, pos.y);
                rightCopy.transform.rotation = obj.MyObject.transform.rotation;
                copies.Add(rightCopy);
                rightCopy.tag = "Empty";
                if (mushroom)
                {
                    Destroy(rightCopy.GetComponentInChildren<Mushroom>());
                    mushroom.warpFakeMushrooms.Add(rightCopy);
                }

                if (pos.y > data.Height - height && obj.rotation != LevelObject.Rotations.HundredEighty)
                {
                    var lowerRightCopy = Instantiate(obj.MyObject);
                    lowerRightCopy.transform.position = new Vector3(data.Width + pos.x, -data.Height + pos.y);
                    lowerRightCopy.transform.rotation = obj.MyObject.transform.rotation;
                    copies.Add(lowerRightCopy);
                    lowerRightCopy.tag = "Empty";
                    if (mushroom)
                    {
                        Destroy(lowerRightCopy.GetComponentInChildren<Mushroom>());
                        mushroom.warpFakeMushrooms.Add(lowerRightCopy);
                    }
                }
                else if (pos.y < height && obj.rotation != LevelObject.Rotations.Zero)
                {
                    var upperRightCopy = Instantiate(obj.MyObject);
                    upperRightCopy.transform.position = new Vector3(data.Width + pos.x, data.Height + pos.y);
                    upperRightCopy.transform.rotation = obj.MyObject.transform.rotation;
                    copies.Add(upperRightCopy);
                    upperRightCopy.tag = "Empty";
                    if (mushroom)
                    {
                        Destroy(upperRightCopy.GetComponentInChildren<Mushroom>());
                        mushroom.warpFakeMushrooms.Add(upperRightCopy);
                    }
                }
            }

            // The vertical wrap is checked whether or not a horizontal copy was made, and it uses
            // strict comparisons where the x tests include the boundary. With data.Height 10 and
            // height 2, y = 9 exceeds 8 and gives a copy at -1 unless the rotation is
            // HundredEighty. y = 1 is below 2 and gives a copy at 11 unless the rotation is Zero.
            if (pos.y > data.Height - height && obj.rotation != LevelObject.Rotations.HundredEighty)
            {
                var lowerCopy = Instantiate(obj.MyObject);
                lowerCopy.transform.position = new Vector3(pos.x, -data.Height + pos.y);
                lowerCopy.transform.rotation = obj.MyObject.transform.rotation;
                copies.Add(lowerCopy);
                lowerCopy.tag = "Empty";
                if (mushroom)
                {
                    Destroy(lowerCopy.GetComponentInChildren<Mushroom>());
                    mushroom.warpFakeMushrooms.Add(lowerCopy);
                }
            }
            else if (pos.y < height && obj.rotation != LevelObject.Rotations.Zero)
            {
                var upperCopy = Instantiate(obj.MyObject);
                upperCopy.transform.position = new Vector3(pos.x, data.Height + pos.y);
                upperCopy.transform.rotation = obj.MyObject.transform.rotation;
                copies.Add(upperCopy);
                upperCopy.tag = "Empty";
                if (mushroom)
                {
                    Destroy(upperCopy.GetComponentInChildren<Mushroom>());
                    mushroom.warpFakeMushrooms.Add(upperCopy);
                }
            }

            // Parented only now, so no copy is cloned along into a later one.
            foreach (var copy in copies)
                copy.transform.SetParent(obj.MyObject.transform, true);
        }

        void Awake()
        {
            // Runs before CreateGrid calls Reset, so the world limits and gizmos see a tile size
            // of 1.
            TileSize = 1;
        }

        /// <summary>
        /// Throws for coordinates outside the grid, where GetCellAt returns null instead.
        /// </summary>
        public Cell GetCellAtCoords(int x, int y)
        {
            if (x >= 0 && x < Width && y >= 0 && y < Height)
                return cells[x, y];
            throw new IndexOutOfRangeException(
                "The requested LevelGrid position from method GetCellAtCoords was out of the grid bounds");
        }

        /// <summary>
        /// Compares raw floats without rounding: with Width 10, x = 9.7 passes here, yet GetCellAt
        /// rounds it to 10 and returns null.
        /// </summary>
        public bool ContainsPosition(Vector2 position)
        {
            if (position.x < 0 || position.y < 0 || position.x >= Width || position.y >= Height)
                return false;
            return true;
        }

        /// <summary>
        /// Keeps the overlapping block of cells, destroys the GameObjects of objects outside the
        /// new size, and fills the remaining slots with new cells. Until cells is replaced at the
        /// end, Width and Height still give the old size, and every step below depends on that.
        /// </summary>
        public void ResizeGrid(int newColumns, int newRows)
        {
            if (newColumns.Equals(this.Width) && newRows.Equals(this.Height)) return; //Nothing changed.

            Cell[,] newCells = new Cell[newColumns, newRows];

            int cols = Mathf.Min(Width, newColumns);
            int rows = Mathf.Min(Height, newRows);

            //Copy cells over.
            for (int i = 0; i < cols; i++)
            {
                // Array.Copy treats the 2D array as flat in row-major order, so column i starts at
                // i * Height; each pass copies the first rows cells of one column. Example:
                // resizing 3 x 2 to 4 x 1 copies (0,0), (1,0) and (2,0).
                Array.Copy(cells, i * Height, newCells, i * newRows, rows);
            }

            //Destroy cells that no longer exist.
            if (newRows < Height || newColumns < Width)
            {
                // Only the overlap was copied, so these objects' cells are dropped along with
                // them; in the 3 x 2 to 4 x 1 example, every object at y = 1 is destroyed.
                foreach (var obj in GetAllObjects())
                {
                    if (obj.Value.x < newColumns && obj.Value.y < newRows)
                        continue;
                    Destroy(obj.Key.MyObject);
                }
            }

            //Create new cells
            if (newRows >= Height || newColumns >= Width)
            {
                for (int i = 0; i < newColumns; i++)
                {
                    for (int j = 0; j < newRows; j++)
                    {
                        // In the same example, only (3, 0) lies outside the old 3 x 2 area, so it
                        // is the only slot that gets a new Cell.
                        if (i < Width && j < Height) continue; //Don't overwrite existing cells!
                        newCells[i, j] = new Cell();
                    }
                }
            }

            cells = newCells;
        }

        /// <summary>
        /// Returns null without spawning when tileString is empty. Otherwise it spawns the prefab
        /// registered under tileString at gridPosition, parents it to the grid, stores it in
        /// newObject.MyObject, registers it in the cell there and applies the saved rotation and
        /// mirroring.
        /// </summary>
        public GameObject CreateLevelObject(LevelObject newObject, Vector2 gridPosition)
        {
            if (string.IsNullOrEmpty(newObject.tileString))
                return null;

            //Get the BlockData from our dictionary by the stored tileString. This is our prefab holder.
            newObject.blockData = Block.Blocks[newObject.tileString];

            //Get the prefab containing the required data with our BlockData.
            GameObject block;

            var prefab = newObject.blockData.GetPrefab();
            // Player entries spawn the prefab referenced by the placeholder's PlayerPlaceholder
            // component, not the placeholder itself.
            if (prefab.CompareTag("Player"))
                block = Instantiate(prefab.GetComponent<PlayerPlaceholder>().playerPrefab, gridPosition,
                    Quaternion.identity);
            else if (prefab.CompareTag("Cosmetic"))
            {
                block = Instantiate(prefab, gridPosition, Quaternion.identity);
                if (LevelHolder.Instance)
                {
                    // In community and campaign levels, a decoration gets
                    // UnparentDecoration.Unparent set when it has that component; other level
                    // types leave it unchanged.
                    if (LevelHolder.Instance.LevelType == LevelHolder.LEVEL_TYPE.COMMUNITY ||
                        LevelHolder.Instance.LevelType == LevelHolder.LEVEL_TYPE.CAMPAIGN)
                    {
                        if (block.GetComponent<UnparentDecoration>())
                            block.GetComponent<UnparentDecoration>().Unparent = true;
                    }
                }
            }
            else
                block = Instantiate(prefab, gridPosition, Quaternion.identity);

            // Uses the prefab's name, so the object does not keep the "(Clone)" suffix that
            // Instantiate adds.
            block.name = newObject.blockData.GetPrefab().name;

            //Parent it to the grid
            block.transform.SetParent(transform, true);

            //Add it to this LevelObject to keep a reference
            newObject.MyObject = block;

            //Add the LevelObject to the array at its position
            newObject.MyObject.transform.position = gridPosition;

            // StartCoroutine runs the first pass immediately, so the object's behaviours are
            // enabled before SetCell below.
            StartCoroutine(EEnableBehaviours(newObject));

            // gridPosition must lie inside the grid, because GetCellAt returns null outside it.
            GetCellAt(gridPosition).SetCell(newObject);


            // Starting from the identity rotation given to Instantiate, each step turns -90
            // degrees about z: Ninety gives -90 and TwoHundredSeventy gives -270.
            block.transform.Rotate(0, 0, (int)newObject.rotation * -90);
            // A flipped value of 1 negates the prefab's x scale; any other value keeps it.
            block.transform.localScale = new Vector3(newObject.flipped == 1 ? -block.transform.localScale.x : block.transform.localScale.x,
                block.transform.localScale.y, block.transform.localScale.z);

            return block;
        }

        /// <summary>
        /// Each pass enables every disabled MonoBehaviour on the object, then counts the enabled
        /// ones. The loop ends when a pass finds every behaviour enabled, so a component that
        /// switches itself off again is switched back on at the next end of frame. While MyObject
        /// is missing, the loop just keeps waiting frame after frame.
        /// </summary>
        private System.Collections.IEnumerator EEnableBehaviours(LevelObject levelObject)
        {
            var allActive = false;
            while (!allActive)
            {
                if (levelObject.MyObject)
                {
                    var behaviours = levelObject.MyObject.GetComponents<MonoBehaviour>();
                    for (int i = 0; i < behaviours.Length; i++)
                    {
                        if (behaviours[i] != null && !behaviours[i].enabled)
                        {
                            behaviours[i].enabled = true;
                        }
                    }

                    var counter = behaviours.Length;
                    for (int i = 0; i < behaviours.Length; i++)
                    {
                        if (behaviours[i] != null && behaviours[i].enabled)
                        {
                            counter--;
                        }
                    }

                    if (counter == 0)
                        allActive = true;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        public void RemoveContentFromCell(Vector2 gridPosition, bool destroyCompletely = false)
        {
            // The (int) casts truncate toward zero, so -0.5 becomes 0 and passes, where GetCellAt
            // would round instead. Positions outside the grid are ignored.
            if ((int)gridPosition.x < 0 || (int)gridPosition.y < 0 || (int)gridPosition.x >= Width ||
                (int)gridPosition.y >= Height) return;

            if (destroyCompletely)
            {
                cells[(int)gridPosition.x, (int)gridPosition.y].EmptyCell();
            }
            else
            {
                cells[(int)gridPosition.x, (int)gridPosition.y].DeactivateCell();
            }
        }

        public void RemoveContentFromLayer(Vector2 gridPosition, ContentLayer layer)
        {
            if ((int)gridPosition.x < 0 || (int)gridPosition.y < 0 || (int)gridPosition.x >= Width ||
                (int)gridPosition.y >= Height) return;
            cells[(int)gridPosition.x, (int)gridPosition.y].EmptyCellLayer(layer, true);
        }

        public LevelObject FreeObjectFromCell(Vector2 gridPosition, ContentLayer layer)
        {
            if ((int)gridPosition.x < 0 || (int)gridPosition.y < 0 || (int)gridPosition.x >= Width ||
                (int)gridPosition.y >= Height) return new LevelObject();
            return cells[(int)gridPosition.x, (int)gridPosition.y].FreeObjectFromCell(layer);
        }

        public bool BindObjectToCell(LevelObject obj, Vector2 gridPosition)
        {
            try
            {
                // Only the upper bounds are tested here. x = -2 throws from the array access and
                // the catch returns false, while -0.5 truncates to 0 and reaches cell 0. Binding
                // also needs the cell to be empty on the layer of the object's block type.
                if (gridPosition.x < Width && gridPosition.y < Height &&
                    cells[(int)gridPosition.x, (int)gridPosition.y]
                        .CellIsEmpty(obj.BlockType.GetContentType().GetLayer()))
                    return cells[(int)gridPosition.x, (int)gridPosition.y].BindObjectToCell(obj);
                return false;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists each non-null content of each cell with its grid coordinates, column by column. An
        /// object held in several slots appears once for each slot.
        /// </summary>
        public List<KeyValuePair<LevelObject, Vector2>> GetAllObjects()
        {
            List<KeyValuePair<LevelObject, Vector2>> activeObjects =
                new List<KeyValuePair<LevelObject, Vector2>>();
            for (int x = 0; x < this.cells.GetLength(0); x++)
            {
                for (int y = 0; y < this.cells.GetLength(1); y++)
                {
                    Cell cell = cells[x, y];
                    foreach (var content in cell.CellContent)
                    {
                        if (content != null)
                            activeObjects.Add(new KeyValuePair<LevelObject, Vector2>(content, new Vector2(x, y)));
                    }
                }
            }

            return activeObjects;
        }

        /// <summary>
        /// Rounds to the nearest cell: 2.4 maps to 2 and 2.6 maps to 3. Exact halves go to the even
        /// number, so 2.5 maps to 2 and 3.5 maps to 4. Returns null outside the grid.
        /// </summary>
        public Cell GetCellAt(Vector2 position)
        {
            int roundedX = Mathf.RoundToInt(position.x);
            int roundedY = Mathf.RoundToInt(position.y);

            if (roundedX < 0 || roundedY < 0 || roundedX >= Width || roundedY >= Height)
                return null;

            return cells[roundedX, roundedY];
        }

        /// <summary>
        /// A linear search using Equals. When the cell is absent the result is (NaN, NaN), which
        /// callers must test with float.IsNaN because NaN never compares equal.
        /// </summary>
        public Vector2 GetCellPosition(Cell a_cell)
        {
            for (int i = 0; i < this.Width; i++)
            {
                for (int j = 0; j < this.Height; j++)
                {
                    if (this.cells[i, j].Equals(a_cell))
                        return new Vector2(i, j);
                }
            }

            return new Vector2(float.NaN, float.NaN);
        }

        /// <summary>
        /// Empties any existing cells, then allocates a new array. A zero width or height keeps the
        /// current size, which needs cells to exist already: Reset(0, 5) on a 4 x 3 grid rebuilds
        /// it as 4 x 3.
        /// </summary>
        public void Reset(int width = 0, int height = 0)
        {
            if (cells != null)
                Clear();
            if (width.Equals(0) || height.Equals(0))
                Initialize(Width, Height);
            else
                Initialize(width, height);
        }

        /// <summary>
        /// Calls EmptyCell on every cell but keeps the array and its Cell instances.
        /// </summary>
        public void Clear()
        {
            foreach (Cell cell in cells)
            {
                cell.EmptyCell();
            }
        }

        /// <summary>
        /// Builds a new array of the same size filled through Cell.GetCopy; the grid's own cells
        /// are left in place.
        /// </summary>
        public Cell[,] GetCopy()
        {
            Cell[,] newGrid = new Cell[Width, Height];
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    newGrid[x, y] = cells[x, y].GetCopy();
                }
            }

            return newGrid;
        }

        private void Initialize(int width, int height)
        {
            cells = new Cell[width, height];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    cells[x, y] = new Cell();
                }
            }
        }

        /// <summary>
        /// Draws Width + 1 vertical and Height + 1 horizontal lines on tile edges. For Width 3 and
        /// TileSize 1, the vertical lines sit at x = -0.5, 0.5, 1.5 and 2.5.
        /// </summary>
        void OnDrawGizmos()
        {
            if (cells == null)
            {
                return;
            }

            //Draw tile outlines.
            Gizmos.color = Color.yellow;
            for (int x = 0; x <= Width; x++)
            {
                Gizmos.DrawLine(new Vector2(WorldLimitMinX + x * TileSize, WorldLimitMaxY),
                    new Vector2(WorldLimitMinX + x * TileSize, WorldLimitMinY));
            }

            for (int y = 0; y <= Height; y++)
            {
                Gizmos.DrawLine(new Vector2(WorldLimitMinX, WorldLimitMinY + y * TileSize),
                    new Vector2(WorldLimitMaxX, WorldLimitMinY + y * TileSize));
            }
        }
    }
}
