/*
 * Drives a grouped block container along a path of waypoints on each physics step, and can
 * snapshot and restore that motion. FixedUpdate advances the kinematic body along
 * MovementDirection. Once the container comes within 0.05 units of the centre of a waypoint it has
 * not just passed, it takes that waypoint's Direction. MovementDirection starts at zero, so the
 * container only begins moving once it sits on a waypoint. FixedUpdate also reads the grid given
 * to SetCellGroup.
 */
namespace nl.SOLLETIX.FlippedOut.LevelObjects {
    using System.Collections.Generic;
    using UnityEngine;
    using Modifiers;
    using nl.SOLLETIX.Utils.Behaviours;
    using nl.SOLLETIX.Utils.Enums;
    using nl.SOLLETIX.FlippedOut.Game;

    public class MovingObject : MonoBehaviour {
        // Variables
        public Vector2 Velocity;

        [SerializeField] private LoggingLevel loggingLevel;

        public float platformSpeed = 1f;
        private Transform draggedTransform;
        private Rigidbody2D playerRigid;

        /// <summary>
        /// Keeps the same waypoint from being re-applied on each step the container stays within
        /// 0.05 units of it.
        /// </summary>
        private Waypoint lastPassedWaypoint;

        /// <summary>
        /// Per-object world positions and rotations captured by SaveState, indexed in the group's
        /// iteration order.
        /// </summary>
        private readonly List<Vector3> savedVector = new List<Vector3>();
        private readonly List<Quaternion> savedQuaternion = new List<Quaternion>();

        public Transform target;
        private Vector3 offsetColliderPos;
        private CellGroup group;
        private Grid grid;

        private Vector3 savedParentVector;

        private Waypoint savedLastPassedWaypoint;
        private float savedPlatformSpeed;
        private Vector3 savedVelocity;
        private Vector3 savedMovementDirection;

        private Rigidbody2D rigid;
        public Vector2 MovementDirection { get; private set; }

        // Methods

        private void Awake() {
            this.MovementDirection = Vector2.zero;
            this.rigid = GetComponent<Rigidbody2D>();
            // The body is kinematic with interpolation, so it moves only through MovePosition and
            // is drawn smoothly between physics steps.
            this.rigid.isKinematic = true;
            this.rigid.interpolation = RigidbodyInterpolation2D.Interpolate;
            // Overrides whatever logging level was set in the Inspector.
            this.loggingLevel = LoggingLevel.Information;
        }

        private void FixedUpdate() {
            // Movement stops while a GameController exists and reports the level as finished.
            if (SingletonBehaviour<GameController>.Instance) {
                if (SingletonBehaviour<GameController>.Instance.IsFinished) { return; }
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed step. For example, direction (1,0),
            // speed 1 and a 0.02 s step give 1 + 0.2 × 0.02 = 1.004, and MovePosition then
            // advances the body about 0.02 units.
            this.Velocity = this.MovementDirection * this.platformSpeed + (this.MovementDirection * this.platformSpeed / 5) * Time.deltaTime;

            this.rigid.MovePosition(transform.position + (Vector3)this.Velocity * Time.deltaTime);

            var localRenderer = GetComponentInChildren<SpriteRenderer>();

            if (!localRenderer) { return; }

            var cell = this.grid.GetCellAt(transform.position);

            if (cell == null || cell.ContentOnModifierLayer == null || cell.ContentOnModifierLayer.MyObject == null)
                return;

            var waypoint = cell.ContentOnModifierLayer.MyObject.GetComponent<Waypoint>();

            if (!waypoint) { return; }

            // The 0.05 tolerance gives a window 0.1 wide around the centre. At speed 1 with 0.02 s
            // steps, at least one step falls inside it.
            if (Vector3.Distance(transform.position, waypoint.transform.position) > .05f) { return; }

            if (this.lastPassedWaypoint == waypoint) { return; }

            this.lastPassedWaypoint = waypoint;
            if (!waypoint.Direction.Equals(this.MovementDirection)) {
                this.MovementDirection = waypoint.Direction;
            }
        }

        /// <summary>
        /// This runs on every physics step while the Player is touching, so the reference is
        /// refreshed each step and cleared on exit.
        /// </summary>
        private void OnCollisionStay2D(Collision2D coll) {
            if (coll.gameObject.tag.Equals("Player")) {
                this.HookObjectToBlock(coll);
            }
        }

        private void OnCollisionExit2D(Collision2D coll) {
            if (coll.gameObject.tag.Equals("Player")) {
                this.UnhookObject(coll);
            }
        }

        public void SetVelocityReduction(float value) {

        }

        public void SaveState() {
            this.savedQuaternion.Clear();
            this.savedVector.Clear();

            // Positions and rotations are in world space and collected in ForEachGameObject order.
            // LoadState replays that order by index, so the group's membership must not change in
            // between.
            this.group.ForEachGameObject((x) => this.savedVector.Add(x.gameObject.transform.position));
            this.group.ForEachGameObject((x) => this.savedQuaternion.Add(x.gameObject.transform.rotation));

            this.savedLastPassedWaypoint = this.lastPassedWaypoint;
            this.savedPlatformSpeed = this.platformSpeed;
            this.savedMovementDirection = this.MovementDirection;
            this.savedParentVector = this.transform.position;
        }

        public void LoadState() {
            // The parent moves first. The children are then set to their saved world positions, so
            // they end up exactly where they were whatever the parent's move did to them.
            this.transform.position = this.savedParentVector;

            var index = 0;
            this.group.ForEachGameObject((x) => { x.transform.rotation = this.savedQuaternion[index++]; });

            index = 0;
            this.group.ForEachGameObject((x) => { x.transform.position = this.savedVector[index++]; });

            this.lastPassedWaypoint = this.savedLastPassedWaypoint;
            this.platformSpeed = this.savedPlatformSpeed;
            this.MovementDirection = this.savedMovementDirection;
        }

        public void SetCellGroup(CellGroup group, Grid grid, Transform target) {
            this.offsetColliderPos = group.waypoint.transform.position - group.transform.position;
            this.group = group;
            this.grid = grid;
            this.target = target;
        }

        private void HookObjectToBlock(Collision2D coll) {
            this.draggedTransform = coll.transform;
            this.playerRigid = this.draggedTransform.GetComponent<Rigidbody2D>();
        }

        private void UnhookObject(Collision2D coll) {
            this.draggedTransform = null;
            this.playerRigid = null;
        }


    }
}
