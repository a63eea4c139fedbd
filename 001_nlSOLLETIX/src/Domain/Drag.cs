using UnityEngine;

namespace nl.SOLLETIX.Domain
{
    ///<summary>
    ///Contains data representing a drag operation.
    ///</summary>
    public class Drag
    {
        private Vector2 startPosition;
        private Vector2 previousPosition;
        private Vector2 currentPosition;

        /// <summary>
        /// Distance from start of drag to current drag position.
        /// </summary>
        public float Length { get { return Vector2.Distance(this.startPosition, this.currentPosition); } }
        /// <summary>
        /// Normalized direction of drag.
        /// </summary>
        public Vector2 Direction { get { return (this.currentPosition - this.startPosition).normalized; } }
        /// <summary>
        /// Speed of drag.
        /// </summary>
        public Vector2 Velocity { get { return (this.currentPosition - this.previousPosition) / Time.deltaTime; } }

        ///<summary>
        ///Initializes a new instance of the Drag class.
        ///</summary>
        public Drag()
        {
            this.startPosition = Vector2.zero;
            this.previousPosition = Vector2.zero;
            this.currentPosition = Vector2.zero;
        }

        /// <summary>
        /// Initializes drag start position.
        /// </summary>
        /// <param name="position">Start position</param>
        public void Init(Vector2 position)
        {
            // All three positions start equal, so Length, Direction and Velocity are zero until
            // the first Update.
            this.startPosition = position;
            this.previousPosition = position;
            this.currentPosition = position;
        }

        /// <summary>
        /// Updates drag position and speed.
        /// </summary>
        /// <param name="newPosition">New position</param>
        public void Update(Vector2 newPosition)
        {
            // Only the previous position is kept, so Velocity reflects just the latest step.
            this.previousPosition = this.currentPosition;
            this.currentPosition = newPosition;
        }
    }
}
