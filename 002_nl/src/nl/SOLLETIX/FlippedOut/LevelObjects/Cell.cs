using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    /// <summary>
    /// Holds at most one LevelObject per content layer, indexed by the ContentLayer value.
    /// </summary>
    public class Cell
    {
        private readonly LevelObject[] content;

        public Cell()
        {
            // Has room for four layers, but IsEmpty and EmptyCell only look at Blocks, Modifiers
            // and Decoration.
            content = new LevelObject[4];
        }

        public LevelObject ContentOnBlockLayer
        {
            get { return CellContent[(int) ContentLayer.Blocks]; }
        }

        public LevelObject ContentOnModifierLayer
        {
            get { return CellContent[(int) ContentLayer.Modifiers]; }
        }

        public LevelObject ContentOnDecorationLayer
        {
            get { return CellContent[(int) ContentLayer.Decoration]; }
        }

        public LevelObject[] CellContent
        {
            // Returns a shallow copy, so callers can change the array without changing the cell,
            // though the objects themselves are shared.
            get { return (LevelObject[]) content.Clone(); }
        }

        /// <summary>
        /// Checks if the Cell is completely empty (empty when all their content is null).
        /// </summary>
        public bool IsEmpty
        {
            get 
            { 
                return CellIsEmpty(ContentLayer.Blocks) &&
                       CellIsEmpty(ContentLayer.Modifiers) &&
                       CellIsEmpty(ContentLayer.Decoration);
            }
        }

        public bool IsValidGroundBlock
        {
            get { return !IsEmpty && IsBlockType(BlockType.Solid); }
        }

        /// <summary>
        /// Returns true if the content of this cell has a Modifier attached.
        /// </summary>
        public bool IsValidModifier
        {
            get
            {
                // Returns false when the layer is empty, has no scene object, or the object has no
                // Modifier component.
                if (ContentOnModifierLayer == null || ContentOnModifierLayer.MyObject == null ||
                    ContentOnModifierLayer.MyObject.GetComponent<Modifier>() == null)
                    return false;
                return true;
            }
        }

        public static ContentLayer DetermineLayer(GameObject gameObject)
        {
            switch (gameObject.tag)
            {
                case "Cosmetic":
                    return ContentLayer.Decoration;
                case "Waypoint":
                case "Trigger":
                    return ContentLayer.Modifiers;
                default:
                    // Any tag not listed here lands on the block layer.
                    return ContentLayer.Blocks;
            }
        }


        /// <summary>
        /// Returns a copy of the current layout of the cell.
        /// </summary>
        /// <returns></returns>
        public Cell GetCopy()
        {
            Cell copy = new Cell();

            for (int i=0; i<4; i++)
            {
                if (content[i] != null)
                {
                    // The copy keeps only the tile string, rotation and flip, not scene objects, so
                    // it acts as a snapshot for recreating objects.
                    copy.content[i] = new LevelObject(content[i].tileString, (int) content[i].rotation) { flipped = content[i].flipped };
                }
            }

            return copy;
        }

        /// <summary>
        /// Adds content to the specific content layer of the cell.
        /// </summary>
        /// <param name="levelObject"></param>
        public void SetCell(LevelObject levelObject)
        {
            // Overwrites whatever already sits on that layer, without removing it.
            content[(int) levelObject.blockData.GetContentType().GetLayer()] = levelObject;
        }

        /// <summary>
        /// Empties the cell by removing all the LevelObjects
        /// </summary>
        public void EmptyCell()
        {
            EmptyCellLayer(ContentLayer.Blocks);
            EmptyCellLayer(ContentLayer.Modifiers);
            EmptyCellLayer(ContentLayer.Decoration);
        }

        /// <summary>
        /// Empties a certain layer of this cell by removing the LevelObject from it
        /// </summary>
        /// <param name="layer"></param>
        public void EmptyCellLayer(ContentLayer layer, bool destroy = true)
        {
            if (content[(int)layer] != null)
            {
                if (destroy)
                {
                    // The removal animation plays only for active objects, and the slot is cleared
                    // either way.
                    if (content[(int)layer].MyObject.activeSelf)
                    {
                        LevelEditorAnimations.Remove(content[(int)layer].MyObject);
                    }
                    content[(int)layer] = null;
                }
                else
                {
                    // With destroy false, the object is only hidden and stays in the cell, so
                    // ActivateCell can show it again.
                    content[(int) layer].MyObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Empties the given layer of the cell and returns its content
        /// </summary>
        public LevelObject FreeObjectFromCell(ContentLayer layer)
        {
            LevelObject output;

            // Returns null for an empty layer. Otherwise it hands over ownership and clears the
            // slot, without touching the scene object.
            if (content[(int)layer] == null)
            {
                output = null;
            }
            else
            {
                output = content[(int) layer];
                content[(int) layer] = null;
            }

            return output;
        }
        
        /// <summary>
        /// Binds a certain levelObject to the cell and returns false if the correct layer is already occupied
        /// </summary>
        /// <param name="obj">gameObject to bind</param>
        /// <returns></returns>
        public bool BindObjectToCell(LevelObject obj)
        {
            // Never replaces an occupied layer. The caller must handle a false result.
            if (content[(int)obj.BlockType.GetContentType().GetLayer()] == null)
            {
                content[(int)obj.BlockType.GetContentType().GetLayer()] = obj;
                return true;
            }

            return false;
        }

        public void DeactivateCell()
        {
            EmptyCellLayer(ContentLayer.Blocks, false);
            EmptyCellLayer(ContentLayer.Modifiers, false);
            EmptyCellLayer(ContentLayer.Decoration, false);
        }

        public void ActivateCell()
        {
            if (ContentOnBlockLayer != null)
            {
                ContentOnBlockLayer.MyObject.SetActive(true);
            }
            if (ContentOnDecorationLayer != null)
            {
                ContentOnDecorationLayer.MyObject.SetActive(true);
            }
            if (ContentOnModifierLayer != null)
            {
                ContentOnModifierLayer.MyObject.SetActive(true);
            }
        }

        /// <summary>
        /// Checks if a certain contentLayer in this cell is empty
        /// </summary>
        /// <param name="layerToCheck"></param>
        /// <returns></returns>
        public bool CellIsEmpty(ContentLayer layerToCheck)
        {
            if (content[(int) layerToCheck] == null)
            {
                return true;
            }
            // An inactive or missing scene object counts as empty, so hidden content does not
            // block placement checks.
            if (content[(int) layerToCheck].MyObject != null)
            {
                return !content[(int) layerToCheck].MyObject.activeSelf;
            }
            return true;
        }

        /// <summary>
        /// Checks if the content of the cell has a BlockType equal to the input type.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        public bool IsBlockType(BlockType type, ContentLayer layer = ContentLayer.Blocks)
        {
            return content[(int) layer] != null && content[(int) layer].BlockType.Equals(type);
        }
        
        /// <summary>
        /// Returns whether the cell contains an object with the given tag.
        /// </summary>
        /// <param name="tag"> The tag to look for.</param>
        /// <param name="layer"> The content layer to look in.</param>
        /// <returns></returns>
        private bool HasTag(string tag, ContentLayer layer = ContentLayer.Blocks)
        {
            // Assumes the layer holds an object with a scene object, since neither is checked for
            // null.
            return content[(int) layer].MyObject.tag.Equals(tag);
        }

        /// <summary>
        /// Checks if the name of the object on the given layer contains the given name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="layer"></param>
        /// <returns></returns>
        private bool ObjectNameContains(string name, ContentLayer layer = ContentLayer.Blocks)
        {
            return content[(int) layer].MyObject.name.Contains(name);
        }
    }
}
