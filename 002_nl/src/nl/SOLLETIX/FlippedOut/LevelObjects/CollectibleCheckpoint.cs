/*
 * Handles pickup of a checkpoint. In the main game it saves progress through the GameController;
 * otherwise it starts the camera animation. It then records the current time text, swaps to the
 * checked sprite with an animation, and marks each warp fake copy the same way.
 */
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;


namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    public class CollectibleCheckpoint : AbstractCollectible
    {
        [SerializeField]
        private CameraAnimation cameraAnimation;
        [SerializeField]
        private Sprite checkedCheckpoint;
        
        public bool MainGame = true;
        /// <summary>
        /// Holds the GameController's minutes:seconds:milliseconds text from the moment of pickup.
        /// </summary>
        private string checkPointTime;
        public List<SpriteRenderer> warpFakeCheckpoints;

        protected override void OnPickUp()
        {
            // A mirrored copy is parented to the real checkpoint, so picking up the copy passes
            // the pickup on to the parent, which saves and updates its copies; the copy only
            // stops triggering.
            var warpCheckpoint = transform.parent.gameObject.GetComponent<CollectibleCheckpoint>();
            if (warpCheckpoint != null)
            {
                warpCheckpoint.OnPickUp();
                myCollider.enabled = false;
                return;
            }
            
            if (MainGame)
            {
                // Passes whether the checkpoint is rotated about z, meaning any z angle other than
                // 0.
                SingletonBehaviour<GameController>.Instance.SaveCheckpoint(transform.rotation.eulerAngles.z != 0);
            }
            else
                cameraAnimation.PlayerHitCheckpoint();

            myCollider.enabled = false;
            // The time is only recorded when a GameController instance exists.
            if (SingletonBehaviour<GameController>.Instance)
                checkPointTime = SingletonBehaviour<GameController>.Instance.TimeMinutesSecondsMilliseconds;
            spriteRenderer.sprite = checkedCheckpoint;
            CustomAnimations.CollectCheckpoint(spriteRenderer.gameObject);
                        
            foreach (var fakeCheckpoint in warpFakeCheckpoints)
            {
                // Entries that are null or destroyed are skipped by Unity's object bool check.
                if (fakeCheckpoint)
                {
                    fakeCheckpoint.sprite = checkedCheckpoint;
                    CustomAnimations.CollectCheckpoint(fakeCheckpoint.gameObject);
                }
            }
        }
    }
}
