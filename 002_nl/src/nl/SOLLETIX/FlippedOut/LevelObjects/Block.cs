/*
 * Asset that describes one placeable block: its prefab, content type, optional tile set, editor
 * preview and editor rules for rotation, flipping and visibility. Static lookups lazily load every
 * Block under the Resources "Blocks" folder. They cache the blocks by asset name and by BlockType,
 * and the first asset loaded wins on a duplicate key. The reverse lookups scan the name cache to
 * map a prefab, or an instance spawned from one, back to its Block.
 */
using System;
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.General;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    [CreateAssetMenu(fileName = "Data", menuName = "Block", order = 1)]
    public class Block : ScriptableObject
    {
        /// <summary>
        /// Used to determine what the rotation of a certain block should be.
        /// </summary>
        public enum RotateOptions
        {
            Rotate90,
            Rotate180,
            NoRotation
        }
    
        /// <summary>
        /// Cache by asset name; once built it is not reloaded, except when BlocksByType builds its
        /// own cache.
        /// </summary>
        private static Dictionary<string, Block> m_blocks;
        /// <summary>
        /// Cache by BlockType, built on first access to BlocksByType.
        /// </summary>
        private static Dictionary<BlockType, Block> m_blocksByType;

        [Tooltip("The BlockType of this block")] [SerializeField]
        private BlockType blockType;

        [Tooltip("The contentType of this block")] [SerializeField]
        private ContentType contentType;

        [Tooltip("The prefab that this scriptableObject belongs to")] [SerializeField]
        private GameObject prefab;

        [SerializeField, Tooltip("SpriteSheet used by this object, can be null")]
        private TileSetAsset tileSet;

        [Header("Editor Variables")]
        [Tooltip("Sprite to display in the level editor tab, leave empty for default")]
        [SerializeField]
        private Sprite editorPreview;
        
        [SerializeField, Tooltip("Can this object be used in the level editor?")]
        private bool dontShowInEditor;

        [SerializeField,Tooltip("Set the type of rotation for this object when using the Rotation Tool")]
        private RotateOptions rotationType;

        [SerializeField,Tooltip("Can this GameObject be flipped in the levelEditor?")] 
        private bool canFlip = true;

        /// <summary>
        /// Gets dictionary with all blocks
        /// </summary>
        public static Dictionary<string, Block> Blocks
        {
            get
            {
                // Built only on first use; with duplicate asset names the first one loaded is
                // kept.
                if (m_blocks == null)
                {
                    m_blocks = new Dictionary<string, Block>();
                    foreach (Block block in Resources.LoadAll<Block>("Blocks"))
                    {
                        if (!m_blocks.ContainsKey(block.name))
                        {
                            m_blocks.Add(block.name, block);
                        }
                    }
                }
                return m_blocks;
            }
        }

        public static Block GetDecorationBlockByGameObject(GameObject gameObject)
        {
            foreach (KeyValuePair<string, Block> entry in Blocks)
            {
                // Matches the "(Clone)" suffix Unity adds to instantiated objects. "Spike(Clone)"
                // matches the prefab "Spike", but a renamed instance does not. Returns null when
                // no block matches.
                if (gameObject.name == entry.Value.prefab.name + "(Clone)")
                {
                    return entry.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets dictionary with all blocks by type
        /// </summary>
        public static Dictionary<BlockType, Block> BlocksByType
        {
            get
            {
                if (m_blocksByType == null)
                {
                    m_blocksByType = new Dictionary<BlockType, Block>();
                    foreach (Block block in Resources.LoadAll<Block>("Blocks"))
                    {
                        // Several assets with the same BlockType keep only the first loaded.
                        if (!m_blocksByType.ContainsKey(block.blockType))
                        {
                            m_blocksByType.Add(block.blockType, block);
                        }
                    }
                    // Also rebuilds the name cache, replacing any cache that already exists, so
                    // both lookups come from the same load.
                    m_blocks = new Dictionary<string, Block>();
                    foreach (Block block in Resources.LoadAll<Block>("Blocks"))
                    {
                        if (!m_blocks.ContainsKey(block.name))
                        {
                            m_blocks.Add(block.name, block);
                        }
                    }
                }
                return m_blocksByType;
            }
        }

        /// <summary>
        /// resolves key of a dictionary of gameobjects by reverse looking up the value
        /// ! hacky but does work. !
        /// </summary>
        /// <param name="a_object"></param>
        /// <returns></returns>
        public static string GetTileKey(GameObject a_object)
        {
            var blocks = Blocks;
            string value = string.Empty;
            foreach (Block block in blocks.Values)
            {
                // Compares by prefab reference, not by name, and returns the asset name or
                // string.Empty when no prefab matches.
                if (block.prefab == a_object)
                {
                    value = block.name;
                    break;
                }
            }
            return value;
        }
        
        public RotateOptions GetRotationType() { return rotationType; }
        public GameObject GetPrefab() { return prefab; }
        public ContentType GetContentType() { return contentType; }
        public BlockType GetBlockType () { return blockType; }
        public bool GetCanFlip() { return canFlip; }
        public TileSetAsset GetTileSet() { return tileSet; }
        public bool GetDontShowInEditor() { return dontShowInEditor; }

        /// <summary>
        /// Player blocks and playTest start blocks should not be copied/placed in the level editor
        /// </summary>
        public bool shouldBeCopied
        {
            // True for every block type except Player and PlayTestStart.
            get { return !(blockType == BlockType.Player || blockType == BlockType.PlayTestStart); }
        }
        
        /// <summary>
        /// Returns whether this Block blocks flipping actions
        /// </summary>
        public bool blocksFlip
        {
            // Only NoGoBlock blocks flipping.
            get { return blockType.Equals(BlockType.NoGoBlock); }
        }

        public Sprite GetEditorPreview()
        {
            return editorPreview;
        }
    }

}
