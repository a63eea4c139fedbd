/*
 * Holds an Inspector-set list of BlockTypeException entries. Given a block prefab, it returns the
 * CantPlaceOn block types from the first entry whose Block matches by reference, or null when no
 * entry matches.
 */
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using System.Collections.Generic;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelEditing {
    public class BlockTypeExceptionWindow : MonoBehaviour
    {
        [SerializeField]
        private List<BlockTypeException> blockExceptions = new List<BlockTypeException>();

        public BlockType[] GetExceptionsForBlock(GameObject blockType)
        {
            for (int i = 0; i < blockExceptions.Count; i++)
            {
                if (blockExceptions[i].Block == blockType)
                    return blockExceptions[i].CantPlaceOn;
            }

            return null;
        }
    }
}
