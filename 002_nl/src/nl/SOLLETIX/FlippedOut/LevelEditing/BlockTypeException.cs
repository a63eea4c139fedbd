using System;
using nl.SOLLETIX.FlippedOut.General;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
    /// <summary>
    /// Placement rule for the level editor: the block prefab may not be placed on cells holding
    /// any of the listed block types.
    /// </summary>
    [Serializable]
    public class BlockTypeException
    {
        public GameObject Block;
        public BlockType[] CantPlaceOn;
    }
}
