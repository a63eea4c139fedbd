/*
 * Holds a modifier's cell group, type, link flag and master flag as public fields for other
 * components to set.
 */
using nl.SOLLETIX.FlippedOut.LevelObjects;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers
{
    public class Modifier : MonoBehaviour
    {
        public CellGroup CellGroup;
        public ModifierType Type;
        public bool IsLinked;
        public bool IsMaster;
    }
}
