/*
 * Turns mouse or touch input into five static events: click, release, hold, drag and a
 * multi-pointer gesture. Update sends each frame to the mouse or touch handler according to a
 * serialized flag. A press outside UI raises OnClick and starts two coroutines: one sets a hold
 * flag after one second, the other sets a drag flag once the pointer moves past a distance
 * threshold. The handler then raises OnHold once or OnDrag every frame, and whichever flag it sees
 * first stops the other coroutine. Release raises OnUnClick and clears all press state.
 */
using System.Collections;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace nl.SOLLETIX.Managers
{
    /// <summary>
    /// The events are static, so subscribers attach to the type and need no reference to the
    /// instance.
    /// </summary>
    public class InputManager : SingletonBehaviour<InputManager>
    {
        #region Delegates

        public delegate void OnInputAction();

        #endregion

        #region Events

        public static event OnInputAction OnClick;
        public static event OnInputAction OnUnClick;
        public static event OnInputAction OnHold;
        public static event OnInputAction OnDrag;
        public static event OnInputAction OnMultipleTouches;

        #endregion

        #region Private Fields

        private Camera mainCamera;
        private bool isInputHold;
        private bool isInputDrag;
        /// <summary>
        /// The running timers are kept so a release, or the competing gesture, can stop them.
        /// </summary>
        private Coroutine HoldCoroutine;
        private Coroutine DragCoroutine;
        /// <summary>
        /// Drag state, started when the drag threshold is crossed and updated on every dragging
        /// frame.
        /// </summary>
        private Domain.Drag currentDrag;
        private bool isCurrentlyClick;
        /// <summary>
        /// Not the live finger count: it is 0 after a frame with no touches and 1 once single-touch
        /// handling has run, and it gates the multi-touch event.
        /// </summary>
        private int touchCount;
        /// <summary>
        /// Read once in Awake; when false, both UI checks report that no UI is under the pointer.
        /// </summary>
        private bool IsEventSystemInScene;

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Caches Camera.main for the raycasts in CheckTouch and records whether an EventSystem
        /// exists so the UI checks can skip it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            mainCamera = Camera.main;
            isInputHold = false;
            isInputDrag = false;
            currentDrag = new Domain.Drag();
            IsEventSystemInScene = EventSystem.current != null;

            #region Subscribe to Event delegates

            // These handlers only write debug logs; because the events are static, they stay
            // attached to the type.
            OnClick += Click;
            OnUnClick += UnClick;
            OnHold += Hold;
            OnDrag += Drag;
            OnMultipleTouches += MultipleTouches;

            #endregion
        }

        /// <summary>
        /// Also read by CDragInput and DragUpdate to pick the mouse or touch 0 as the position
        /// source.
        /// </summary>
        [SerializeField] private bool useMouseInput = false;

        private void Update()
        {
            if (useMouseInput)
            {
                HandleMouseInput();
            }
            else
            {
                HandleTouchInput();
            }
        }

        #region Class methods

        /// <summary>
        /// Only touch 0 drives click, release, hold and drag. A frame with no touches resets
        /// touchCount and returns before anything else.
        /// </summary>
        private void HandleTouchInput()
        {
            #region Single touch logic

            if (Input.touchCount.Equals(0))
            {
                touchCount = 0;
                return;
            }

            // A click in progress is followed with more fingers down too, so its release is seen.
            if (Input.touchCount.Equals(1) || isCurrentlyClick)
            {
                // Marks that this gesture went through single-touch handling, which blocks the
                // multi-touch branch until every finger lifts.
                touchCount = 1;
                if (!IsPointerOverUI(Input.GetTouch(0).fingerId))
                {
                    //##########################      CHECK FOR CLICK/TOUCH      ##########################
                    if (Input.GetTouch(0).phase.Equals(TouchPhase.Began))
                    {
                        #region Click logic

                        if (OnClick != null) { OnClick(); }

                        isCurrentlyClick = true;
                        // A hold fires after 1 second; a drag needs touch 0 to move more than 50
                        // pixels from where it began.
                        HoldCoroutine = StartCoroutine(CHoldInput(1f));
                        DragCoroutine = StartCoroutine(CDragInput(Input.GetTouch(0).position, 50f));
                        CheckTouch(Input.GetTouch(0).position);

                        #endregion
                    }
                }

                //##########################      CHECK FOR UN-CLICK/UNTOUCH      ##########################
                if ((Input.GetTouch(0).phase.Equals(TouchPhase.Ended) || Input.GetTouch(0).phase.Equals(TouchPhase.Canceled)) && isCurrentlyClick)
                {
                    #region Un-Click logic

                    // Canceled also counts as a release. The isCurrentlyClick guard keeps a touch
                    // that began over UI from raising OnUnClick.
                    if (OnUnClick != null) { OnUnClick(); }
                    if (HoldCoroutine != null) { StopCoroutine(HoldCoroutine); }
                    if (DragCoroutine != null) { StopCoroutine(DragCoroutine); }
                    isInputHold = false;
                    isInputDrag = false;
                    isCurrentlyClick = false;

                    #endregion
                }

                //##########################      HANDLE HOLD      ##########################
                if (isInputHold)
                {
                    #region Hold logic

                    // OnHold fires once; clearing the flag and stopping the drag coroutine stops a
                    // held press from later turning into a drag.
                    if (OnHold != null) { OnHold(); }
                    isInputHold = false;
                    StopCoroutine(DragCoroutine);

                    #endregion
                }

                //##########################      HANDLE DRAG      ##########################
                if (isInputDrag)
                {
                    #region Drag logic

                    if (OnDrag != null) { OnDrag(); }

                    // While dragging, currentDrag follows touch 0 every frame, and stopping the
                    // hold coroutine keeps the drag from turning into a hold.
                    DragUpdate();
                    StopCoroutine(HoldCoroutine);

                    #endregion
                }
            }

            #endregion

            #region Multiple Touch logic

            //##########################      HANDLE MULTI-TOUCH      ##########################
            if (Input.touchCount > 1 && !isInputHold && !isInputDrag && touchCount == 0)
            {
                #region Multi-Touch logic

                // Reached only while touchCount is still 0, that is, when two or more fingers
                // arrived with no single-touch frame since the screen was last empty. It fires on
                // every such frame while both of the first two touches are outside UI.
                if (!IsPointerOverUI(Input.GetTouch(0).fingerId))
                {
                    if (!IsPointerOverUI(Input.GetTouch(1).fingerId))
                    {
                        if (OnMultipleTouches != null)
                        {
                            OnMultipleTouches();
                        }
                    }
                }

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Mirrors the touch logic using the left button. The drag threshold is 0, so any mouse
        /// movement during a press starts a drag; a hold still needs 1 second.
        /// </summary>
        private void HandleMouseInput()
        {
            #region Single touch logic

            //##########################      CHECK FOR CLICK      ##########################
            if (!IsPointerOverUI() && Input.GetMouseButtonDown(0))
            {
                #region Click logic

                if (OnClick != null) { OnClick(); }


                isCurrentlyClick = true;
                HoldCoroutine = StartCoroutine(CHoldInput(1f));
                DragCoroutine = StartCoroutine(CDragInput(Input.mousePosition, 0f));
                CheckTouch(Input.mousePosition);

                #endregion
            }

            //##########################      CHECK FOR UN-CLICK      ##########################
            if (Input.GetMouseButtonUp(0) && isCurrentlyClick)
            {
                #region Un-Click logic

                if (OnUnClick != null) { OnUnClick(); }
                if (HoldCoroutine != null) { StopCoroutine(HoldCoroutine); }
                if (DragCoroutine != null) { StopCoroutine(DragCoroutine); }
                isInputHold = false;
                isInputDrag = false;
                isCurrentlyClick = false;

                #endregion
            }

            //##########################      HANDLE HOLD      ##########################
            if (isInputHold)
            {
                #region Hold logic

                if (OnHold != null) { OnHold(); }
                isInputHold = false;
                StopCoroutine(DragCoroutine);

                #endregion
            }

            //##########################      HANDLE DRAG      ##########################
            if (isInputDrag)
            {
                #region Drag logic

                if (OnDrag != null) { OnDrag(); }

                DragUpdate();
                StopCoroutine(HoldCoroutine);

                #endregion
            }

            #endregion

            #region Multiple Touch logic

            //##########################      HANDLE MULTI-TOUCH      ##########################
            if (Input.GetMouseButton(1) && !isInputHold && !isInputDrag && !Input.GetMouseButton(0) &&
                !IsPointerOverUI())
            {
                #region Multi-Touch logic

                // Holding only the right button, outside UI and with no hold or drag active,
                // raises this event on every frame.
                if (OnMultipleTouches != null) { OnMultipleTouches(); }

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Sets the hold flag after the given seconds; Update reacts to it on its next run.
        /// </summary>
        private IEnumerator CHoldInput(float HoldDetectionSensibility = 1f)
        {
            yield return new WaitForSeconds(HoldDetectionSensibility);
            isInputHold = true;
        }

        /// <summary>
        /// WaitUntil polls every frame until the pointer is farther than the threshold, in screen
        /// pixels, from the press position; it then starts currentDrag at the current position and
        /// sets the drag flag. Example: with 50, a move to 30 pixels away keeps waiting, while 51
        /// pixels ends the wait.
        /// </summary>
        private IEnumerator CDragInput(Vector3 TouchPosition, float DragDetectionSensibility = 0f)
        {
            if (useMouseInput)
            {
                yield return new WaitUntil(() => { return Vector3.Distance(TouchPosition, Input.mousePosition) > DragDetectionSensibility; });
                currentDrag.Init(Input.mousePosition);
            }
            else
            {
                yield return new WaitUntil(() =>{ return Vector3.Distance(TouchPosition, Input.GetTouch(0).position) > DragDetectionSensibility;});
                currentDrag.Init(Input.GetTouch(0).position);
            }
            isInputDrag = true;

        }

        /// <summary>
        /// Casts a ray of unlimited length from the main camera through the screen point and only
        /// logs the hit point.
        /// </summary>
        private void CheckTouch(Vector3 screenPos)
        {
            //Do a raycast to the position.
            Ray ray = mainCamera.ScreenPointToRay(screenPos);
            // -5 has every bit set except the bit with value 4, so the mask covers every layer
            // except layer 2.
            LayerMask layerMask = -5;
            if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, layerMask))
            {
                Debug.Log("Pointed at : " + hit.point);
                // the ray hit something
            }
        }

        /// <summary>
        /// Feeds the current pointer position to currentDrag, choosing the mouse or touch 0 the
        /// same way CDragInput does.
        /// </summary>
        private void DragUpdate()
        {
            if (useMouseInput)
            {
                currentDrag.Update(Input.mousePosition);
            }
            else
            {
                currentDrag.Update(Input.GetTouch(0).position);
            }
        }

        /// <summary>
        /// The touch variant passes the finger id so the UI test refers to that touch; the cached
        /// flag short-circuits the test before EventSystem.current is read.
        /// </summary>
        private bool IsPointerOverUI(int pointerID) { return IsEventSystemInScene && EventSystem.current.IsPointerOverGameObject(pointerID); }

        private bool IsPointerOverUI() { return IsEventSystemInScene && EventSystem.current.IsPointerOverGameObject(); }

        #endregion

        #region Actions

        /// <summary>
        /// Debug-only handlers subscribed in Awake.
        /// </summary>
        private void Click() { Debug.Log("Click"); }

        private void UnClick() { Debug.Log("UnClick"); }

        private void Hold() { Debug.Log("Hold"); }

        private void Drag() { Debug.Log("Drag"); }

        private void MultipleTouches() { Debug.Log("MultipleTouches"); }

        #endregion

        #endregion
    }
}
