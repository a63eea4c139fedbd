using System.Collections.Generic;
using UnityEngine;

namespace Assets.Flipped_Out.Scripts.General
{
    /// <summary>
    /// A class to hold a single click. Mainly to see its start position and how its current position compared to its start position.
    /// </summary>
    public class Click
    {
        /// <summary>
        /// StartPos is fixed at creation and never changes.
        /// </summary>
        public Vector2 StartPos { get; private set; }
        public List<Vector2> Visited
        {
            get
            {
                // Returns a copy, so callers cannot change the stored path.
                return new List<Vector2>(this.visitedPositions);
            }
        }

        private Vector2 currentPos;
        private List<Vector2> visitedPositions;
        private readonly float clickStartTime;

        public Click(Vector2 startPos)
        {
            this.StartPos = startPos;
            this.currentPos = startPos;
            // Time.time is scaled game time, so the hold time pauses when timeScale is zero.
            this.clickStartTime = Time.time;
            // The path always starts with the start position, so Visited is never empty.
            this.visitedPositions = new List<Vector2> { startPos };
        }

        /// <summary>
        /// Updates the click's position and adds the next position to the list of visited positions
        /// </summary>
        /// <param name="newPos">The new position of the click</param>
        public void UpdatePosition(Vector2 newPos)
        {
            // Positions are appended without checking for duplicates, so a pointer that does not
            // move still adds an entry each call.
            this.currentPos = newPos;
            visitedPositions.Add(this.currentPos);
        }

        public void AddMovement(Vector2 movement)
        {
            // Movement is relative to the last position, and each step is recorded as an absolute
            // position.
            this.currentPos += movement;
            visitedPositions.Add(this.currentPos);
        }

        public float ClickHoldTime
        {
            get
            {
                return Time.time - clickStartTime;
            }
        }
    }
}
