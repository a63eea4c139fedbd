/*
 * A modifier that counts the keys it needs and restores itself after use. SetKey counts every
 * CollectibleCoin whose parent is not named "Container for: (Clone)". Reset reactivates the cell
 * under it and restores its alpha and scale.
 */
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;


namespace nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers
{
    public class Trigger : Modifier
    {
        [SerializeField] private int keysRequired;

        public void SetKey()
        {
            var keys = 0;
            var coins = FindObjectsOfType<CollectibleCoin>();
            foreach (var coin in coins)
            {
                if (coin.transform.parent.name != "Container for: (Clone)") keys++;
            }

            keysRequired = keys;
        }

        public int Keys => keysRequired;

        /// <summary>
        /// Type reads as Trigger only after Start has run.
        /// </summary>
        void Start()
        {
            Type = ModifierType.Trigger;
        }

        internal void Reset()
        {
            Cell cell = GameController.Instance.LevelGrid.GetCellAt(transform.position);
            cell.ActivateCell();
            var oldColor = GetComponent<SpriteRenderer>().color;
            oldColor.a = 1;
            GetComponent<SpriteRenderer>().color = oldColor;
            transform.localScale = Vector3.one;
        }
    }
}
