/*
 * Describes one placed tile as serialisable data. tileString names its entry in Block.Blocks,
 * rotation and flipped record its orientation, and the JsonIgnore fields hold the looked-up Block
 * and a GameObject. The constructors resolve the Block from a scene object or a name and point
 * MyObject at its prefab. Grid.CreateLevelObject later replaces MyObject with the spawned instance
 * and applies rotation and flipped to it.
 */
using System;
using Newtonsoft.Json;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    public class LevelObject
    {
        public string tileString;
        public int blockType;
        [JsonIgnore] public Block blockData;
        public TriggerType triggerType;
        public int cosmeticType;

        public enum Rotations
        {
            Zero,
            Ninety,
            HundredEighty,
            TwoHundredSeventy
        };

        public Rotations rotation;

        public int flipped; // 0 = normal, 1 = mirrored horizontally

        [JsonIgnore] private GameObject _gameObject;

        /// <summary>
        /// An object made here gets no Block: blockData stays null, so BlockType reads as Solid
        /// until Grid.CreateLevelObject sets blockData from tileString.
        /// </summary>
        public LevelObject()
        {
            if (string.IsNullOrEmpty(tileString))
                return;
            if (!Block.Blocks.ContainsKey(tileString)) return;
            blockData = Block.Blocks[tileString];
            rotation = Rotations.Zero;
        }

        //Level creation
        public LevelObject(GameObject a_gameObject, int rotation = 0)
        {
            // Coins, waypoints, chasers and checkpoints map to fixed Block keys. Other objects
            // tagged Cosmetic resolve through the decoration lookup, and everything else resolves
            // by block type.
            if (DetermineBlockType(a_gameObject) == BlockType.Collectable)
                blockData = Block.Blocks["5 Entity_Coin"];
            else if (DetermineBlockType(a_gameObject) == BlockType.Trigger)
                blockData = Block.Blocks["8 Modifier_Waypoint"];
            else if (DetermineBlockType(a_gameObject) == BlockType.Chaser)
                blockData = Block.Blocks["17 Entity_Chaser"];
            else if (DetermineBlockType(a_gameObject) == BlockType.Checkpoint)
                blockData = Block.Blocks["11 Checkpoint"];
            else if (a_gameObject.CompareTag("Cosmetic"))
                blockData = Block.GetDecorationBlockByGameObject(a_gameObject);
            else
                blockData = Block.BlocksByType[DetermineBlockType(a_gameObject)];

            // MyObject now points at the prefab, not at a_gameObject.
            _gameObject = blockData.GetPrefab();
            tileString = blockData.name;
            // The int is cast with no range check, so 1 gives Ninety.
            this.rotation = (Rotations)rotation;
        }

        //Sweet explicit constructor yo.
        public LevelObject(string objectName, int rotation = 0)
        {
            tileString = objectName;
            blockData = Block.Blocks[objectName];
            _gameObject = blockData.GetPrefab();
            this.rotation = (Rotations)rotation;
        }

        /// <summary>
        /// Falls back to Solid when blockData is null. Setting it replaces blockData by a type
        /// lookup but leaves tileString unchanged.
        /// </summary>
        public BlockType BlockType
        {
            get
            {
                if (blockData != null)
                    return blockData.GetBlockType();
                else
                    return BlockType.Solid;
            }

            set
            {
                blockData = Block.BlocksByType[value];
            }
        }

        [JsonIgnore]
        public GameObject MyObject
        {
            get { return _gameObject; }
            set { _gameObject = value; }
        }

        public void RotateObject(bool rotate180)
        {
            // The enum wraps by hand: TwoHundredSeventy (3) turned 180 degrees gives 5, which is
            // reduced to 1, Ninety.
            rotation++;
            if (rotate180)
                rotation++;

            if ((int)rotation > 3)
                rotation -= 4;

            if (rotate180)
                LevelEditorAnimations.Rotate180(MyObject);
            else
                LevelEditorAnimations.Rotate90(MyObject);
        }

        /// <summary>
        /// Toggles between 0 and 1; Grid mirrors the object only when the value is 1.
        /// </summary>
        public void FlipObject()
        {
            if (flipped == 0) flipped = 1;
            else flipped = 0;
        }

        private BlockType DetermineBlockType(GameObject go)
        {
            if (go.CompareTag("Player"))
            {
                return BlockType.Player;
            }

            // The Player tag is checked before the name. Names lose Instantiate's "(Clone)" suffix
            // first, so "Finish(Clone)" matches Goal. Both "Trigger" and "Waypoint" give Trigger,
            // and any unknown name counts as Cosmetic.
            switch (go.name.Replace("(Clone)", string.Empty).Trim())
            {
                case "PlayTestStart":
                    return BlockType.PlayTestStart;
                case "Finish":
                    return BlockType.Goal;
                case "Solid":
                    return BlockType.Solid;
                case "Trigger":
                    return BlockType.Trigger;
                case "Waypoint":
                    return BlockType.Trigger;
                case "TriggerBlock":
                    return BlockType.TriggerBlock;
                case "NoGoBlock":
                    return BlockType.NoGoBlock;
                case "Collectable":
                    return BlockType.Collectable;
                case "Checkpoint":
                    return BlockType.Checkpoint;
                case "Enemy":
                    return BlockType.Hazard;
                case "Chasing Enemy":
                    return BlockType.Chaser;
                case "OneWayBlock":
                    return BlockType.OneWay;
                default:
                    return BlockType.Cosmetic;
            }
        }
    }
}
