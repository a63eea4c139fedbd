/*
 * Handles coin pickup. A warp copy first hides its parent coin, then every coin plays its
 * animation and pickup sound, runs the base pickup, reports to the GameController, and hides its
 * own fake copies.
 */
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;


namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    public class CollectibleCoin : AbstractCollectible
    {
        public List<GameObject> warpFakeCoins;

        protected override void OnPickUp()
        {
            var warpCoin = transform.parent.gameObject.GetComponent<CollectibleCoin>();
            if (warpCoin != null)
            {
                // This coin is a copy parented to a real coin, so the real coin is deactivated
                // while the copy carries on with the pickup below.
                warpCoin.gameObject.SetActive(false);
            }
            
            CustomAnimations.CollectAnimation(gameObject);
            SingletonBehaviour<AudioManager>.Instance.PlayOneShotPickUp();
            base.OnPickUp();
            SingletonBehaviour<GameController>.Instance.CheckCollectables(this);
            
            // Null entries are skipped; each remaining fake copy is deactivated.
            foreach (var go in warpFakeCoins)
            {
                if (go != null)
                {
                    go.SetActive(false);
                }
            }
        }
    }
}
