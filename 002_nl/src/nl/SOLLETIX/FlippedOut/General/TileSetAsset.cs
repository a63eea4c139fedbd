using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.General
{
    /// <summary>
    /// Sprite sheet of a tileable block: one sprite per pattern of same-type neighbours.
    /// </summary>
    public class TileSetAsset : ScriptableObject
    {
        [SerializeField, Tooltip("Sprite per neighbour mask: up = 1, right = 2, down = 4, left = 8")]
        private Sprite[] tiles = new Sprite[16];

        [SerializeField, Tooltip("Sprite used when the mask has no sprite of its own")]
        private Sprite fallback;

        /// <summary>
        /// Returns the sprite for the given neighbours, or the fallback when that pattern has none.
        /// </summary>
        public Sprite GetTileAt(GameObject tile, bool up, bool right, bool left, bool down)
        {
            int mask = (up ? 1 : 0) | (right ? 2 : 0) | (down ? 4 : 0) | (left ? 8 : 0);

            return tiles[mask] != null ? tiles[mask] : fallback;
        }
    }
}
