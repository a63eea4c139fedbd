/*
 * Chooses connected-tile sprites for Solid blocks based on which of their four neighbours are also
 * Solid. TileSet gathers each Block's TileSetAsset by prefab into a static dictionary, which
 * Tiling reads lazily in GetSprite. Single edits go through UpdateBlockSprite, which re-tiles the
 * block at a position and then its matching neighbours. Group edits call UpdateCellGroup, which
 * tiles group cells using only neighbours inside the group and queues outside neighbours in a
 * static dictionary that FinalizeCellGroupUpdates must later process and clear. Neighbour lookups
 * wrap from one world edge to the opposite one, and GetMatrix separately computes integer bitmasks
 * from LevelData.
 */
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static nl.SOLLETIX.FlippedOut.General.Tiling;

/// <summary>
/// Class to hold all the dictionary of tilesets from the expansion packs
/// <para> also has the function to return whether a block is air or not</para>
/// </summary>

public class TileSet
{
    /// <summary>
    /// Shared by every TileSet instance and keyed by block prefab.
    /// </summary>
    [SerializeField]
    private static Dictionary<GameObject, TileSetAsset> tileSet = new Dictionary<GameObject, TileSetAsset>();

    public TileSet()
    {
        // Adds a tile set for each registered block that has one; Dictionary.Add throws if that
        // prefab is already a key.
        foreach (string s in Block.Blocks.Keys)
        {
            TileSetAsset tileSetAsset = Block.Blocks[s].GetTileSet();
            if (tileSetAsset != null)
                tileSet.Add(Block.Blocks[s].GetPrefab(), Block.Blocks[s].GetTileSet());
        }
    }

    public Dictionary<GameObject, TileSetAsset> GetTileSets()
    {
        return tileSet;
    }
}
/// <summary>
/// Tiling system, used for dynamic tiling system.
/// <para>
/// When Update is called, func checks all nearby tiles and then sets it's own sprite to the required one.
/// </para>
/// </summary>
namespace nl.SOLLETIX.FlippedOut.General
{
    public class Tiling
    {
        /// <summary>
        /// Values start at South = 1 after None. UpdateCellGroup converts a neighbour index i (0
        /// up, 1 right, 2 down, 3 left) to (Directions)(i + 1), so this member order maps each
        /// index to the opposite side: up gives South, right gives West, down gives North and left
        /// gives East. Reordering these members changes which sides get excluded.
        /// </summary>
        private enum Directions
        {
            None = 0,
            South,
            West,
            North,
            East
        }

        public const float BIG_SPRITE_SIZE_CAP = 2.0f;

        /// <summary>
        /// Filled on the first GetSprite call from tileSetClass; it refers to the same dictionary
        /// object that TileSet returns.
        /// </summary>
        private static Dictionary<GameObject, TileSetAsset> tileSet;

        /// <summary>
        /// Returns the bitmask matrix.
        /// Bitmasking!
        /// (just trust me broh)
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int[][] GetMatrix(LevelData level)
        {
            // Rows are indexed by Y (Value[1]) and columns by X (Value[0]). Cells without an
            // object stay 0, the same value as a Solid block with no joined neighbours.
            int[][] bitMaskingMatrix = new int[level.Height][];

            for (int i = 0; i < level.Height; i++)
            {
                bitMaskingMatrix[i] = new int[level.Width];
            }

            for (int i = 0; i < level.Objects.Length; i++)
            {
                KeyValuePair<LevelObject, int[]> blocksdata = level.Objects[i];

                int index_Y = blocksdata.Value[1];
                int index_X = blocksdata.Value[0];

                // Any BlockType other than Solid or NoGoBlock is marked -1. Tileable cells get the
                // neighbour flags below as a bitmask: up 1, right 2, down 4, left 8.
                if (blocksdata.Key.BlockType != BlockType.Solid && blocksdata.Key.BlockType != BlockType.NoGoBlock)
                {
                    bitMaskingMatrix[index_Y][index_X] = -1;
                    continue;
                }

                // Index order here is up, right, down, left, matching bits 1, 2, 4 and 8.
                bool[] joined = new bool[4];

                LevelObject[] neighbouringblocks = new LevelObject[4];

                // Scans every object for each tileable one, so the work grows with the square of
                // the object count; when several objects share a neighbour cell, the last one
                // found is used.
                foreach (KeyValuePair<LevelObject, int[]> neighbourData in level.Objects)
                {
                    // KeyValuePair equality compares the key and the same int[] reference, so this
                    // skips the entry itself.
                    if (level.Objects[i].Equals(neighbourData))
                        continue;

                    if (neighbourData.Value[0] == index_X && neighbourData.Value[1] == index_Y + 1)
                        neighbouringblocks[0] = neighbourData.Key;
                    else if (neighbourData.Value[0] == index_X + 1 && neighbourData.Value[1] == index_Y)
                        neighbouringblocks[1] = neighbourData.Key;
                    else if (neighbourData.Value[0] == index_X && neighbourData.Value[1] == index_Y - 1)
                        neighbouringblocks[2] = neighbourData.Key;
                    else if (neighbourData.Value[0] == index_X - 1 && neighbourData.Value[1] == index_Y)
                        neighbouringblocks[3] = neighbourData.Key;
                }

                for (int j = 0; j < neighbouringblocks.Length; j++)
                {
                    if (neighbouringblocks[j] == null)
                        continue;

                    if (neighbouringblocks[j].BlockType == BlockType.Solid || neighbouringblocks[j].BlockType == BlockType.NoGoBlock)
                        joined[j] = true;
                }
                // Example: Solid neighbours above and to the left set joined[0] and joined[3],
                // giving 1 | 8 = 9. A later object on the same cell overwrites an earlier value.
                bitMaskingMatrix[index_Y][index_X] = (joined[0] ? 1 : 0) | (joined[1] ? 2 : 0) | (joined[2] ? 4 : 0) | (joined[3] ? 8 : 0);
            }

            return bitMaskingMatrix;
        }

        /// <summary>
        /// Calls it's TileSetAsset and looks up what sprite needs to be inserted.
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="prefab"></param>
        /// <param name="up"></param>
        /// <param name="right"></param>
        /// <param name="down"></param>
        /// <param name="left"></param>
        /// <returns></returns>
        public static Sprite GetSprite(GameObject tile, GameObject prefab, bool up, bool right, bool down, bool left)
        {
            // Loaded on first use from the TileSet built when Tiling's static fields initialise.
            if (tileSet == null)
                tileSet = tileSetClass.GetTileSets();

            tileSet.TryGetValue(prefab, out TileSetAsset setting);

            // Prefabs without a tile set yield null, which callers assign as the sprite.
            if (setting == null)
                return null;

            // GetTileAt receives the flags as up, right, left, down, which differs from this
            // method's up, right, down, left parameter order.
            return setting.GetTileAt(tile, up, right, left, down);
        }

        /// <summary>
        /// Updates the specified block based on its neighbour's matching blocks.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="position"></param>
        public static void UpdateBlockSprite(Grid grid, Vector2 position, bool neighbours = true)
        {
            // Always tiles against Solid. The neighbours are re-tiled afterwards so that their
            // sides facing this block are recomputed too.
            UpdateBlock(grid, position, BlockType.Solid);

            if (neighbours)
                UpdateNeighbours(grid, position, BlockType.Solid);
        }

        static readonly TileSet tileSetClass = new TileSet();
        /// <summary>
        /// Filled by UpdateCellGroup and drained by FinalizeCellGroupUpdates. Entries persist
        /// between calls until then, keyed by the neighbour's LevelObject and holding the
        /// directions to treat as unjoined.
        /// </summary>
        static Dictionary<LevelObject, List<Directions>> nonGroupCellsToUpdate;

        public static void UpdateCellGroup(Grid grid, List<Cell> group)
        {
            if (nonGroupCellsToUpdate == null)
                nonGroupCellsToUpdate = new Dictionary<LevelObject, List<Directions>>();

            //Change sprites of cells in group
            group.ForEach(gCell => //ForEach cell in the cell group
            {
                //update the cell based on everything but the content layers, since we need to know what to update in the group before updating it
                for (int layer = (int)ContentLayer.Blocks; layer <= (int)ContentLayer.Decoration; layer = layer + 2)
                {
                    if (gCell.CellContent[layer] != null)
                    {
                        // Only content whose block data has a tile set is re-tiled.
                        if (gCell.CellContent[layer].blockData.GetTileSet() != null)
                        {
                            Cell[] potentialNeighbours = new Cell[4];
                            bool[] bitmask = new bool[4];
                            // The cell's world position is read from its modifier-layer object, so
                            // this path expects that content to be present.
                            Vector3 gCellPos = gCell.ContentOnModifierLayer.MyObject.transform.position;

                            //fetch the neighbour tiles
                            potentialNeighbours[0] = grid.GetCellAt(gCellPos + new Vector3(0, grid.TileSize));
                            if (potentialNeighbours[0] == null && gCellPos.y == grid.WorldLimitMaxY - 0.5f) //if this is -1 but it should not, it's on the other side of the map
                                potentialNeighbours[0] = grid.GetCellAt(new Vector2(gCellPos.x, grid.WorldLimitMinY + 0.5f));

                            potentialNeighbours[1] = grid.GetCellAt(gCellPos + new Vector3(grid.TileSize, 0));
                            if (potentialNeighbours[1] == null && gCellPos.x == grid.WorldLimitMaxX - 0.5f)
                                potentialNeighbours[1] = grid.GetCellAt(new Vector2(grid.WorldLimitMinX + 0.5f, gCellPos.y));

                            // With WorldLimitMinY -5 and WorldLimitMaxY 5, a cell at y -4.5 with
                            // no cell below takes the cell at y 4.5 as its down neighbour. The
                            // exact equality test only matches cells centred half a unit inside
                            // the limit.
                            potentialNeighbours[2] = grid.GetCellAt(gCellPos + new Vector3(0, -grid.TileSize));
                            if (potentialNeighbours[2] == null && gCellPos.y == grid.WorldLimitMinY + 0.5f)
                                potentialNeighbours[2] = grid.GetCellAt(new Vector2(gCellPos.x, grid.WorldLimitMaxY - 0.5f));

                            potentialNeighbours[3] = grid.GetCellAt(gCellPos + new Vector3(-grid.TileSize, 0));
                            if (potentialNeighbours[3] == null && gCellPos.x == grid.WorldLimitMinX + 0.5f)
                                potentialNeighbours[3] = grid.GetCellAt(new Vector2(grid.WorldLimitMaxX - 0.5f, gCellPos.y));

                            //if the neighbour is in the group, set the coordinating cell bitmask to true
                            for (int i = 0; i < potentialNeighbours.Length; i++)
                            {
                                if (potentialNeighbours[i] != null)
                                {
                                    // Only group members count as joined, and only when Solid on
                                    // the layer being tiled; outside cells stay false here and are
                                    // re-tiled later in FinalizeCellGroupUpdates.
                                    if (group.Contains(potentialNeighbours[i]))
                                    {
                                        // The loop visits only the Blocks and Decoration layers,
                                        // so the switch needs no other cases.
                                        switch ((ContentLayer)layer)
                                        {
                                            case ContentLayer.Blocks:
                                                if (potentialNeighbours[i].IsBlockType(BlockType.Solid, ContentLayer.Blocks))
                                                    bitmask[i] = true;

                                                break;
                                            case ContentLayer.Decoration:
                                                if (potentialNeighbours[i].IsBlockType(BlockType.Solid, ContentLayer.Decoration))
                                                    bitmask[i] = true;
                                                break;
                                        }
                                    }
                                }
                            }

                            //insert any potential neighbouring block into the nonGroupCellsToUpdate
                            //Done here already since they should all be updated after all the individual block updates
                            for (int i = 0; i < potentialNeighbours.Length; i++)
                            {
                                if(potentialNeighbours[i] != null)
                                {
                                    if (!group.Contains(potentialNeighbours[i]))
                                    {
                                        // Queued by the neighbour's content on the same layer as
                                        // the group cell being tiled.
                                        if (potentialNeighbours[i].CellContent[layer] != null)
                                        {
                                            if (nonGroupCellsToUpdate.ContainsKey(potentialNeighbours[i].CellContent[layer]))
                                            {
                                                // The cast names the side of the neighbour that
                                                // faces this group cell; for example, the cell above
                                                // (i = 0) is queued with South.
                                                nonGroupCellsToUpdate[potentialNeighbours[i].CellContent[layer]].Add((Directions)(i + 1));
                                            }
                                            else
                                            {
                                                List<Directions> newDirectionList = new List<Directions>();
                                                newDirectionList.Add((Directions)(i + 1));
                                                nonGroupCellsToUpdate.Add(potentialNeighbours[i].CellContent[layer], newDirectionList);
                                            }
                                        }
                                    }
                                }
                            }

                            // The sprite comes from the group-only bitmask computed above.
                            gCell.CellContent[layer].MyObject.GetComponent<SpriteRenderer>().sprite =
                                GetSprite(gCell.CellContent[layer].MyObject, gCell.CellContent[layer].blockData.GetPrefab(), bitmask[0], bitmask[1], bitmask[2], bitmask[3]);
                        }
                    }
                }
            });
        }

        public static void FinalizeCellGroupUpdates(Grid grid)
        {
           // Must run after the UpdateCellGroup calls of a change. A neighbour queued from several
           // group cells is re-tiled once here, with all its collected directions.
           if(nonGroupCellsToUpdate != null)
            {
                if (nonGroupCellsToUpdate.Count > 0)
                {
                    foreach (KeyValuePair<LevelObject, List<Directions>> entry in nonGroupCellsToUpdate)
                    {
                        //Check wether we can still update the target
                        //Since this list may have been made while still playing in the editor
                        if(entry.Key.MyObject != null)
                        {
                            // The queued directions are excluded, so those sides count as unjoined
                            // even if a Solid block sits there.
                            UpdateBlock(grid, entry.Key.MyObject.transform.position, BlockType.Solid, entry.Value.ToArray()); //update with the directions as parameters
                        }
                    }

                    // Clears every entry, including those whose object no longer exists.
                    nonGroupCellsToUpdate.Clear();
                }
            }
        }

        /// <summary>
        /// Re-tiles the Blocks and Decoration content at position. excludedDirections forces those
        /// sides to false and also skips their wraparound check.
        /// </summary>
        private static void UpdateBlock(Grid grid, Vector2 position, BlockType blockType, Directions[] excludedDirections = null)
        {
            List<Directions> directions = new List<Directions>();

            // A Waypoint on this cell's modifier layer sets onWaypoint, since Unity converts a
            // Component to true when it exists. IsCellContaining then joins only cells with the
            // same waypoint status.
            bool onWaypoint = grid.GetCellAt(position).ContentOnModifierLayer != null ? grid.GetCellAt(position).ContentOnModifierLayer.MyObject.GetComponent<Waypoint>() : false;

            if (excludedDirections != null)
                directions.AddRange(excludedDirections);

            // Shared across both layers; all four flags are reassigned inside the check for each
            // matching layer, so no value carries over from Blocks to Decoration.
            bool[] bitmask = new bool[4];

            for (int layer = (int)ContentLayer.Blocks; layer <= (int)ContentLayer.Decoration; layer = layer + 2) //increase by 2 due to blocks(0) and then decoration (2)
            {
                if (IsCellContaining(grid, position, blockType, (ContentLayer)layer, onWaypoint)) //Only check for tiles that can be tiled, level editing currently is the only place where multiple blocks can be placed on the same tile.
                {
                    //north
                    bitmask[0] = directions.Contains(Directions.North) ? false : IsCellContaining(grid, position + new Vector2(0, grid.TileSize), blockType, (ContentLayer)layer, onWaypoint);

                    // Wraps to the bottom row when this block is on the top row and nothing joined
                    // directly above.
                    if (bitmask[0] == false && !directions.Contains(Directions.North) && (position.y == grid.WorldLimitMaxY - 0.5f) && IsCellContaining(grid, new Vector2(position.x, grid.WorldLimitMinY + 0.5f), blockType, (ContentLayer)layer, onWaypoint))
                        bitmask[0] = true;

                    //east
                    bitmask[1] = directions.Contains(Directions.East) ? false : IsCellContaining(grid, position + new Vector2(grid.TileSize, 0), blockType, (ContentLayer)layer, onWaypoint);

                    if(bitmask[1] == false && !directions.Contains(Directions.East) && (position.x == grid.WorldLimitMaxX - 0.5f) && IsCellContaining(grid, new Vector2(grid.WorldLimitMinX + 0.5f, position.y), blockType, (ContentLayer)layer, onWaypoint))
                        bitmask[1] = true;

                    //south
                    bitmask[2] = directions.Contains(Directions.South) ? false : IsCellContaining(grid, position + new Vector2(0, -grid.TileSize), blockType, (ContentLayer)layer, onWaypoint);

                    if (bitmask[2] == false && !directions.Contains(Directions.South) && (position.y == grid.WorldLimitMinY + 0.5f) && IsCellContaining(grid, new Vector2(position.x, grid.WorldLimitMaxY - 0.5f), blockType, (ContentLayer)layer, onWaypoint))
                        bitmask[2] = true;

                    //west
                    bitmask[3] = directions.Contains(Directions.West) ? false : IsCellContaining(grid, position + new Vector2(-grid.TileSize, 0), blockType, (ContentLayer)layer, onWaypoint);

                    if (bitmask[3] == false && !directions.Contains(Directions.West) && (position.x == grid.WorldLimitMinX + 0.5f) && IsCellContaining(grid, new Vector2(grid.WorldLimitMaxX - 0.5f, position.y), blockType, (ContentLayer)layer, onWaypoint))
                        bitmask[3] = true;

                    // Picks the sprite using this layer's own content object and prefab.
                    grid.GetCellAt(position).CellContent[layer].MyObject.GetComponent<SpriteRenderer>().sprite =
                        GetSprite(grid.GetCellAt(position).CellContent[layer].MyObject, grid.GetCellAt(position).CellContent[layer].blockData.GetPrefab(), bitmask[0], bitmask[1], bitmask[2], bitmask[3]);
                }
            }
        }

        /// <summary>
        /// Refreshes each matching neighbour, or the cell across the world edge when this block
        /// sits on that edge, so that their sides facing this position reflect its current content.
        /// </summary>
        private static void UpdateNeighbours(Grid grid, Vector2 position, BlockType blockType)
        {
            Vector2 upPos = position + new Vector2(0, grid.TileSize);
            Vector2 rightPos = position + new Vector2(grid.TileSize, 0);
            Vector2 downPos = position + new Vector2(0, -grid.TileSize);
            Vector2 leftPos = position + new Vector2(-grid.TileSize, 0);

            // Neighbours are refreshed only if their waypoint status matches this cell's.
            bool onWaypoint = grid.GetCellAt(position).ContentOnModifierLayer != null ? grid.GetCellAt(position).ContentOnModifierLayer.MyObject.GetComponent<Waypoint>() : false;

            for (int layer = (int)ContentLayer.Blocks; layer <= (int)ContentLayer.Decoration; layer = layer + 2) //increase by 2 due to blocks(0) and then decoration (2)
            {
                if (IsCellContaining(grid, upPos, blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, upPos, blockType);
                else if(position.y == grid.WorldLimitMaxY - (grid.TileSize * 0.5f) //-PositonX if world is "unlimited"
                    && IsCellContaining(grid, new Vector2( position.x, grid.WorldLimitMinY + 0.5f), blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, new Vector2(position.x, grid.WorldLimitMinY + 0.5f), blockType);

                if (IsCellContaining(grid, rightPos, blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, rightPos, blockType);
                else if (position.x == grid.WorldLimitMaxX - 0.5f //-PositonX if world is "unlimited"
                    && IsCellContaining(grid, new Vector2(grid.WorldLimitMinX + 0.5f, position.y), blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, new Vector2(grid.WorldLimitMinX + 0.5f, position.y), blockType);

                if (IsCellContaining(grid, downPos, blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, downPos, blockType);
                else if (position.y == grid.WorldLimitMinY + 0.5f
                    && IsCellContaining(grid, new Vector2(position.x, grid.WorldLimitMaxY - 0.5f), blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, new Vector2(position.x, grid.WorldLimitMaxY - 0.5f), blockType);

                if (IsCellContaining(grid, leftPos, blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, leftPos, blockType);
                else if (position.x == grid.WorldLimitMinX + 0.5f
                    && IsCellContaining(grid, new Vector2(grid.WorldLimitMaxX - 0.5f, position.y), blockType, (ContentLayer)layer, onWaypoint))
                    UpdateBlock(grid, new Vector2(grid.WorldLimitMaxX - 0.5f, position.y), blockType);
            }
        }

        /// <summary>
        /// True when the cell at position has active content of blockType on the given layer and
        /// its waypoint status matches onWaypoint: with onWaypoint a Waypoint must be on the
        /// modifier layer, and without it there must be none.
        /// </summary>
        private static bool IsCellContaining(Grid grid, Vector2 position, BlockType blockType, ContentLayer layer, bool onWaypoint)
        {
            try
            {
                Cell tempCell = grid.GetCellAt(position);

                return (tempCell.CellContent[(int)layer] != null &&
                    tempCell.CellContent[(int)layer].BlockType == blockType &&
                    tempCell.CellContent[(int)layer].MyObject.activeSelf &&
                    (onWaypoint ? ((tempCell.ContentOnModifierLayer != null) ? tempCell.ContentOnModifierLayer.MyObject.GetComponent<Waypoint>() : false) : (tempCell.ContentOnModifierLayer == null ? true : !tempCell.ContentOnModifierLayer.MyObject.GetComponent<Waypoint>())));
            }
            catch(NullReferenceException)
            {
                // Any null along the chain, such as no cell at the position, yields false instead
                // of an exception.
                return false;
            }
        }
    }
}
