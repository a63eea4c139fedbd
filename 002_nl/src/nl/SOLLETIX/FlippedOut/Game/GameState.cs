/*
 * Keeps a checkpoint for one level. It gathers the level's triggers, collectibles, moving objects
 * and waypoints once, records the player's position and orientation and the collectibles still
 * present, and restores them on demand. The constructor saves a checkpoint at once, so LoadState
 * always has a spawn point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using UnityEngine;
using Trigger = nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers.Trigger;
using Grid = nl.SOLLETIX.FlippedOut.LevelObjects.Grid;
using nl.SOLLETIX.Utils.Behaviours;

namespace nl.SOLLETIX.FlippedOut.Game
{
    public class GameState
    {
        public readonly List<MovingObject> movingObjects;
        public readonly List<Trigger> triggers; 
        public readonly List<AbstractCollectible> collectables;
        public readonly List<Waypoint> waypoints;
        /// <summary>
        /// Collectibles still uncollected at the last checkpoint; LoadState shows exactly these and
        /// hides the rest.
        /// </summary>
        public readonly List<AbstractCollectible> notCollectedObjects = new List<AbstractCollectible>();

        private PlatformerEntityManager player;
        private Vector2 spawnPos;
        private bool spawnUpsideDown;
        private TimeSpan time;

        public GameState(PlatformerEntityManager player, Grid level)
        {
            this.player = player;
            this.triggers = new List<Trigger>(level.GetComponentsInChildren<Trigger>());
            this.collectables = new List<AbstractCollectible>(level.GetComponentsInChildren<AbstractCollectible>());
            this.movingObjects = new List<MovingObject>(level.GetComponentsInChildren<MovingObject>());
            this.waypoints = new List<Waypoint>(level.GetComponentsInChildren<Waypoint>());
            this.SaveState(collectables.ToArray());
        }

        public void SaveState(AbstractCollectible[] notCollectedObjects, bool clearCollected = true)
        {
            spawnPos = player.transform.position;
            spawnUpsideDown = player.IsUpsideDown;
            // With clearCollected false the given objects are appended to the earlier ones, so
            // duplicates can occur; the Contains check in LoadState is unaffected by them.
            if(clearCollected)this.notCollectedObjects.Clear();
            this.notCollectedObjects.AddRange(notCollectedObjects);

            foreach (MovingObject movingObject in movingObjects)
            {
                movingObject.SaveState();
            }
        }

        public IEnumerator LoadState(int keys)
        {
            player.LoadState(spawnPos, spawnUpsideDown);
            
            foreach (MovingObject movingObject in movingObjects)
            {
                movingObject.LoadState();
            }

            foreach (AbstractCollectible collectible in collectables)
            {
                // A coin that was present at the checkpoint but collected afterwards is in the
                // list, so it is shown again.
                collectible.gameObject.SetActive(notCollectedObjects.Contains(collectible));
            }

            // If nothing was left to collect, no trigger is reset and the controller checks
            // collectables instead.
            if (notCollectedObjects.Count > 0)
            {
                foreach (Trigger trigger in triggers)
                {
                    // With keys 2, a trigger needing 3 keys resets and one needing 2 stays.
                    if (trigger.Keys > keys)
                    {
                        trigger.Reset();
                    }
                }
            }
            else
            {
                GameController.Instance.CheckCollectables();
            }
            
            // All restoring runs before this single yield.
            yield return null;
        }
    }
}
