/*
 * Wraps an object around the grid: on every physics step after SetGrid, a position past one world
 * limit is moved to the opposite limit. For objects not tagged Player, SetGrid also builds eight
 * visual copies, each offset by one grid width, one grid height or both. A block straddling an
 * edge therefore also shows, and collides, on the other side. The copies keep renderers,
 * colliders, bodies, effectors and animators but lose every script. The real checkpoints, coins
 * and decorations are handed their copies.
 */
namespace nl.SOLLETIX.FlippedOut.LevelObjects {
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class Warp : MonoBehaviour {
        // Variables
        private Grid grid;

        private readonly GameObject[] AntiGlitchObjects = new GameObject[8];

        // Methods
        #region Unity Methods
        private void FixedUpdate() {
            // Nothing happens until SetGrid supplies the limits.
            if (this.grid == null) { return; }

            this.Warping();
        }
        #endregion

        public void SetGrid(Grid newGrid) {
            this.grid = newGrid;

            if (gameObject.tag != "Player") {
                this.CreateAntiWarpGlitchObjects();
            }
        }



        private void Warping() {
            this.CheckPositionalBoundaries(transform);
        }

        private void CheckPositionalBoundaries(Transform t) {
            // Y is corrected before X, so a corner crossing is fixed on both axes in one step. For
            // example, with limits of -5 and 5, y 5.1 becomes -5. Assigning a Vector2 sets z to 0.
            if (t.position.y > this.grid.WorldLimitMaxY) {
                t.transform.position = new Vector2(t.position.x, this.grid.WorldLimitMinY);
            }
            else if (t.position.y < this.grid.WorldLimitMinY) {
                t.transform.position = new Vector2(t.position.x, this.grid.WorldLimitMaxY);
            }

            if (t.position.x < this.grid.WorldLimitMinX) {
                t.transform.position = new Vector2(this.grid.WorldLimitMaxX, t.position.y);
            }
            else if (t.position.x > this.grid.WorldLimitMaxX) {
                t.transform.position = new Vector2(this.grid.WorldLimitMinX, t.position.y);
            }
        }

        private void CreateAntiWarpGlitchObjects() {
            // All eight clones are made before any is set up. Set-up parents each clone under this
            // object, so a later Instantiate would copy the earlier clones along with it.
            for (int i = 0; i < 8; i++) {
                AntiGlitchObjects[i] = Instantiate(gameObject);
            }
            for (int i = 0; i < 8; i++) {
                this.SetUpAntiGlitchObject(this.AntiGlitchObjects[i]);
            }

            var savedRot = transform.rotation;
            // Zeroing the rotation before the clones are detached leaves them unrotated in world
            // space. They are then shifted along the world axes, and reparenting keeps their world
            // poses.
            transform.rotation = Quaternion.Euler(0, 0, 0);

            foreach (var go in AntiGlitchObjects) {
                go.transform.parent = null;
            }

            // The eight offsets cover the surrounding tiles. For example, a 10 by 8 grid puts copy
            // 0 ten units right, and copy 5 ten units left and eight units down.
            this.AntiGlitchObjects[0].transform.localPosition += new Vector3(this.grid.Width, 0, 0);
            this.AntiGlitchObjects[1].transform.localPosition += new Vector3(-this.grid.Width, 0, 0);
            this.AntiGlitchObjects[2].transform.localPosition += new Vector3(0, this.grid.Height, 0);
            this.AntiGlitchObjects[3].transform.localPosition += new Vector3(0, -this.grid.Height, 0);
            this.AntiGlitchObjects[4].transform.localPosition += new Vector3(this.grid.Width, this.grid.Height, 0);
            this.AntiGlitchObjects[5].transform.localPosition += new Vector3(-this.grid.Width, -this.grid.Height, 0);
            this.AntiGlitchObjects[6].transform.localPosition += new Vector3(-this.grid.Width, this.grid.Height, 0);
            this.AntiGlitchObjects[7].transform.localPosition += new Vector3(this.grid.Width, -this.grid.Height, 0);

            transform.rotation = savedRot;

            foreach (var go in this.AntiGlitchObjects) {
                go.transform.parent = this.transform;
                foreach (Transform child in go.transform) {
                    // The copies' sprites are reset to white, except for the two decoration names,
                    // whose colours were copied from the originals during set-up.
                    if (child.name != "SolidDecorationOld" && child.name != "NoGoBlockDecoration") {
                        var sr = child.GetComponent<SpriteRenderer>();
                        if (sr) {
                            sr.color = Color.white;
                        }
                    }
                }
            }
        }

        private void SetUpAntiGlitchObject(GameObject obj) {
            // Every script and every component outside the keep list is destroyed. This leaves a
            // copy that is drawn and collided with but runs no game logic.
            var comps = obj.GetComponentsInChildren(typeof(Component));

            foreach (var comp in comps) {
                if (comp is MonoBehaviour || !this.ShouldKeepComponent(comp)) {
                    Destroy(comp);
                }
            }

            // Parenting the copy to this object's parent first lets it take the same local scale
            // as this object. It then moves under this object at its origin.
            obj.transform.parent = this.transform.parent;
            obj.transform.localScale = this.transform.localScale;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.parent = this.transform;
            obj.transform.localPosition = Vector3.zero;

            var fakeTransforms = new List<Transform>(obj.transform.GetComponentsInChildren<Transform>());
            var realTransforms = new List<Transform>(this.transform.GetComponentsInChildren<Transform>());

            // Both lists drop names starting with Container. The real list also skips any
            // transform with one of three ancestors carrying Unity's (Clone) suffix, which
            // excludes copies already attached here. The two lists are then paired by index, so
            // they must match in order.
            fakeTransforms = fakeTransforms.FindAll(t => !t.name.StartsWith("Container"));
            realTransforms = realTransforms.FindAll(t => !t.name.StartsWith("Container") && !t.parent.name.EndsWith("(Clone)")
                                                          && (t.parent.parent == null || !t.parent.parent.name.EndsWith("(Clone)")
                                                          && (t.parent.parent.parent == null || !t.parent.parent.parent.name.EndsWith("(Clone)"))));

            // Transforms whose names match no case are ignored.
            for (int i = 0; i < realTransforms.Count; i++) {
                switch (realTransforms[i].name) {
                    case "Checkpoint":
                        realTransforms[i].GetComponent<CollectibleCheckpoint>().warpFakeCheckpoints.Add(fakeTransforms[i].GetComponentInChildren<SpriteRenderer>());
                        break;
                    case "Collectable":
                        realTransforms[i].GetComponent<CollectibleCoin>().warpFakeCoins.Add(fakeTransforms[i].gameObject);
                        break;
                    case "NoGoBlockDecoration":
                    case "SolidDecorationOld":
                        fakeTransforms[i].GetComponent<SpriteRenderer>().color = realTransforms[i].GetComponent<SpriteRenderer>().color;
                        break;

                }
            }
        }

        private bool ShouldKeepComponent(Component comp) {
            return comp is Renderer ||
                    comp is Collider2D ||
                    comp is Transform ||
                    comp is Effector2D ||
                    comp is Rigidbody2D ||
                    comp is Animator ||
                    comp is UnparentDecoration;
        }
    }
}
