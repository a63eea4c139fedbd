using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.General
{
    public static class TypeEnumExtensions
    {
        /// <summary>
        /// Returns a layer index (i.e. 0,1 or 2) based on the layer a type lives on.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ContentLayer GetLayer(this ContentType type)
        {
            switch (type)
            {
                case ContentType.Structure:
                    return ContentLayer.Blocks;
                case ContentType.Entities:
                    return ContentLayer.Blocks;
                case ContentType.Interaction:
                    // Interaction content lives on Modifiers. Anything not listed here, Decoration
                    // included, maps to the Decoration layer.
                    return ContentLayer.Modifiers;
                default:
                    return ContentLayer.Decoration;
            }
        }

        /// <summary>
        /// Returns the type of the block. This is the contentlayer the block should be at.
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        public static ContentType GetContentType(this BlockType block)
        {
            switch (block)
            {
                case BlockType.Cosmetic:
                    return ContentType.Decoration;
                case BlockType.Trigger:
                    return ContentType.Interaction;
                default:
                    return ContentType.Structure;
            }
        }

        /// <summary>
        /// Returns a Vector2 based on the given BlockType.
        /// Used for triggers that push the player to a direction.
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public static Vector2 GetDirection(this TriggerType trigger)
        {
            switch (trigger)
            {
                case TriggerType.MoveRight:
                    return Vector2.right;
                case TriggerType.MoveDown:
                    return Vector2.down;
                case TriggerType.MoveLeft:
                    return Vector2.left;
                case TriggerType.MoveUp:
                    return Vector2.up;
                default:
                    return Vector2.zero;
            }
        }

        public static int MaxValue(this System.Type enumType)
        {
            if (enumType.BaseType != typeof(System.Enum))
            {
                Debug.LogError("MaxValue: Instance is not of type Enum");
                // Returns int.MinValue both for a non-enum type and for an enum with no values. It
                // also assumes the enum's underlying type is int.
                return int.MinValue;
            }

            int max = int.MinValue;

            // Enum.GetValues returns the declared values only, so combinations of flag values are
            // not counted toward the maximum.
            foreach (int value in System.Enum.GetValues(enumType))
            {
                if (value > max)
                {
                    max = value;
                }
            }

            return max;
        }
    }
}
