using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.Utils.Behaviours;
using System.Collections.Generic;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
    /// <summary>
    /// Controls the camera movement for the level editor
    /// </summary>
    public class LevelEditorCameraController : MonoBehaviour
    {
        #region Variables
        [SerializeField]
        private Dictionary<RectTransform, float> background = null;
        private ParallaxManager parallax;
        private float cameraSize = 0;
        private float savedSize = 0;

        /// <summary>
        /// Rate at which the camera zooms in and out
        /// </summary>
        [SerializeField, Tooltip("Rate at which the camera zooms in and out")]
        private float zoomSpeed = 0.1f;
        /// <summary>
        /// Rate at which the camera moves
        /// </summary>
        [SerializeField, Tooltip("Rate at which the camera moves")]
        private float moveSpeed = 0.02f;
        /// <summary>
        /// The minimum orthographic size of the camera as a result of zooming in
        /// </summary>
        [SerializeField, Tooltip("The minimum orthographic size of the camera as a result of zooming in")]
        private float zoomValMin = 2f;
        /// <summary>
        /// The maximum orthographic size of the camera as a result of zooming in
        /// </summary>
        [SerializeField, Tooltip("The maximum orthographic size of the camera as a result of zooming in")]
        private float zoomValMax = 16f;
        private Camera camera = null;
        private bool canInteract = true;
        #endregion Variables

        #region Unity Events
        public void Awake()
        {
            camera = GetComponent<Camera>();
        }

        private void OnEnable()
        {
            if (!parallax)
                parallax = SingletonBehaviour<LevelLoader>.Instance.GetParallax();
            // Parallax is enabled before the layers are rescaled for the current zoom.
            parallax.enabled = true;
            RedoBackgroundSize();
        }

        private void Update()
        {
            // Both run on every two-finger frame, so a pinch can also pan. Pan speed uses the size
            // from before this frame's zoom.
            MoveCamera();
            ZoomUsingPinch();
        }
        #endregion Unity Events

        #region Public
        /// <summary>
        /// Changes whether the editor allows the user to interact with the camera
        /// </summary>
        /// <param name="value">Value which determines if the user has control or not</param>
        public void SetZoom(bool value)
        {
            // This gates both panning and every zoom path through ZoomTo.
            canInteract = value;
        }

        public void ResetToMax()
        {
            // This sets the size directly, without the clamp, the canInteract check or a
            // background rescale.
            Camera.main.orthographicSize = zoomValMax;
            parallax.InitialiseElements();
        }

        public void SetLastZoom()
        {
            Camera.main.orthographicSize = cameraSize;
        }

        /// <summary>
        /// Center camera to a level by setting it in the middle of the camera preview canvas
        /// </summary>
        /// <param name="width">grid width</param>
        /// <param name="height">grid height</param>
        public void ResetCameraPosition(float width, float height)
        {
            // Z is kept so the camera's depth is unchanged.
            transform.position = new Vector3(width / 2, height / 2, transform.position.z);
        }

        /// <summary>
        /// Redoes the background size to one where there aren't any issues with spacing
        /// </summary>
        public void RedoBackgroundSize()
        {
            if (SingletonBehaviour<LevelLoader>.Instance)
            {
                // The layers and their factors are refetched on each call. If there is no
                // LevelLoader, the previous dictionary is reused.
                parallax = SingletonBehaviour<LevelLoader>.Instance.GetParallax();
                background = parallax.GetElementsAndSpeed();
            }

            foreach (var layer in background)
                SetBackgroundScale(layer.Key, layer.Value);
        }

        public void SaveSizeState()
        {
            // Save and restore act on this object's camera, while the other members use
            // Camera.main.
            savedSize = camera.orthographicSize;
        }

        public void RestoreSizeState()
        {
            camera.orthographicSize = savedSize;
        }
        #endregion Public

        #region Private
        /// <summary>
        /// Moves the camera using the touch inputs
        /// </summary>
        private void MoveCamera()
        {
            if (!canInteract)
                return;

            // move the screen with 2 fingers, one finger could lead to a problem
            if (Input.touchCount.Equals(2))
            {
                if (Input.GetTouch(0).phase.Equals(TouchPhase.Moved) || Input.GetTouch(1).phase.Equals(TouchPhase.Moved))
                {
                    // Both finger deltas are averaged in screen pixels, so a pinch with opposite
                    // deltas barely pans.
                    Vector3 cameraMovement = (Input.GetTouch(0).deltaPosition + Input.GetTouch(1).deltaPosition) / 2f;

                    cameraMovement.x *= GetMovementSpeed();
                    cameraMovement.y *= GetMovementSpeed();

                    // Subtracting makes the level follow the fingers rather than the camera.
                    Vector3 newPosition = Camera.main.transform.position - cameraMovement;

                    LevelObjects.Grid grid = SingletonBehaviour<LevelEditor>.Instance.Grid;
                    // Keeps the camera centre inside the grid, from 0 to Width and 0 to Height. Z
                    // is forced to -10.
                    float x = Mathf.Clamp(newPosition.x, 0, grid.Width);
                    float y = Mathf.Clamp(newPosition.y, 0, grid.Height);
                    Camera.main.transform.position = new Vector3(x, y, -10);
                }
            }
        }

        private float GetMovementSpeed()
        {
            // Panning slows as the view zooms in. For example, at size 8 with max 16 and speed
            // 0.02, each pixel of finger travel moves the camera 0.01 units.
            return Camera.main.orthographicSize / zoomValMax * moveSpeed;
        }

        /// <summary>
        /// Changes the camera zoom by adding onto the zoom value
        /// </summary>
        private void Zoom(float aChange)
        {
            ZoomTo(Camera.main.orthographicSize + aChange);
        }

        /// <summary>
        /// Makes sure the camera zooms in between zoom values
        /// </summary>
        /// <param name="a_newZoomVal">new zoom value</param>
        private void ZoomTo(float a_newZoomVal)
        {
            if (!canInteract)
                return;

            // Clamps to the range from zoomValMin to zoomValMax. For example, 20 becomes 16 and 1
            // becomes 2.
            Camera.main.orthographicSize = Mathf.Max(Mathf.Min(a_newZoomVal, zoomValMax), zoomValMin);
            RedoBackgroundSize();
        }

        /// <summary>
        /// Zooms the level by using the mousewheel
        /// </summary>
        private void ZoomMousewheel()
        {
            // zooming using the mousewheel
            Zoom(-Input.GetAxis("Mouse ScrollWheel"));
        }

        /// <summary>
        /// Zooms using the pinch of the camera which is useful for touch inputs
        /// Code from https://docs.unity3d.com/ScriptReference/Touch-pressure.html
        /// </summary>
        private void ZoomUsingPinch()
        {
            // Pinch to zoom
            if (Input.touchCount.Equals(2))
            {
                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float change = prevTouchDeltaMag - touchDeltaMag;
                Zoom(change * zoomSpeed);
            }
        }

        /// <summary>
        /// Change the scale of the background layers
        /// </summary>
        /// <param name="layer">the layer that needs adjusting</param>
        /// <param name="factor">a factor ranging from 0(closest layer) to 1(furthest layer)</param>
        private void SetBackgroundScale(RectTransform layer, float factor)
        {
            if (layer == null || background == null)
                return;

            // Zoom becomes a base scale, with the min zoom value passed for 2 and the max for 1,
            // so zooming in enlarges the layers.
            float scale = CustomUtils.Remap(Camera.main.orthographicSize, zoomValMin, zoomValMax, 2f, 1f);
            // Factor runs from 0 to 1, so further layers are scaled up to twice the base. For
            // example, base 1.5 with factor 0.5 gives 2.25.
            layer.localScale = scale * (factor + 1f) * Vector3.one;
            // Stored only when a layer is actually rescaled. SetLastZoom returns to this value.
            cameraSize = Camera.main.orthographicSize;
        }
        #endregion Private
    }
}
