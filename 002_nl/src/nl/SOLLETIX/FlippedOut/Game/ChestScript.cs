/*
 * Level-end chest: when a collider tagged Player enters its trigger, it shows the open sprite,
 * spawns a particle effect as its child, plays the win sound and stops simulating the player's
 * Rigidbody2D. With MainGame set, it tells an existing GameController the level is finished and
 * starts the InfiniteCamera's end zoom. Otherwise it calls the camera animation's finish hook.
 */
using UnityEngine;

using nl.SOLLETIX.Utils.Behaviours;

namespace nl.SOLLETIX.FlippedOut.Game
{
    public class ChestScript : MonoBehaviour
    {
        [SerializeField] private UI.CameraAnimation cameraAnimation;
        [SerializeField] private Sprite openChestSprite;
        [SerializeField] private GameObject particleEffect;
        public bool MainGame = true;

        public bool IsOpen { get; private set; }

        private SpriteRenderer spr;
        private Sprite closedChest;
        private GameObject particleObject;
        // Start is called before the first frame update
        void Start()
        {
            IsOpen = false;
            // spr is only assigned here, so OpenChest must not run before Start.
            spr = GetComponent<SpriteRenderer>();
            closedChest = spr.sprite; //done dynamically, so if we ever decide to change it, this will not break
        }

        public void OpenChest()
        {
            IsOpen = true;
            spr.sprite = openChestSprite;
            // The particle reference is kept so CloseChest can destroy the effect.
            particleObject = Instantiate(particleEffect, transform);

            SingletonBehaviour<AudioManager>.Instance.PlayOneShotWin();

            // Only the main game's zoom needs the InfiniteCamera.
            if (MainGame && SingletonBehaviour<InfiniteCamera>.Instance)
            {
                SingletonBehaviour<InfiniteCamera>.Instance.EndLevelZoom();
            }
        }

        private void CloseChest()
        {
            IsOpen = false;
            spr.sprite = closedChest;
            Destroy(particleObject);
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.tag == "Player")
            {
                if (MainGame && SingletonBehaviour<GameController>.Instance)
                {
                    // Finish runs before the chest opens, so the controller is already paused and
                    // running its end sequence.
                    SingletonBehaviour<GameController>.Instance.Finish();
                }
                OpenChest();
                // Turning off simulation freezes the player's body and stops further physics
                // contacts.
                collider.gameObject.GetComponent<Rigidbody2D>().simulated = false;

                if (!MainGame)
                {
                    cameraAnimation.PlayerHitFinish();
                }
            }
        }
    }
}
