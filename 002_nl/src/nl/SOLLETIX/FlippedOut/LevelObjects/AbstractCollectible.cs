/*
 * Base for pickups: when a collider tagged "Player" enters this object's trigger, OnPickUp runs,
 * which by default deactivates the object. Subclasses can extend Start and override OnPickUp.
 */
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelObjects
{
    [RequireComponent(typeof(Collider2D))]
    public abstract class AbstractCollectible : MonoBehaviour
    {
        protected Collider2D myCollider;
        public SpriteRenderer spriteRenderer { get; protected set; }

        protected virtual void Start()
        {
            myCollider = GetComponent<Collider2D>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                // If the object itself has no SpriteRenderer, it falls back to one found in its
                // children.
                spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            // Only colliders tagged "Player" trigger a pickup; other colliders are ignored.
            if (col.tag.Equals("Player"))
            {
                OnPickUp();
            }
        }
 
        /// <summary>
        /// OnPickup handles what happens when the object is walked over by the player.
        /// </summary>
        protected virtual void OnPickUp()
        {
            gameObject.SetActive(false);
        }
    }
}
