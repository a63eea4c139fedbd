using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using nl.SOLLETIX.Managers;

namespace nl.SOLLETIX.UI
{
	/// <summary>
	/// The base StackElement class. Defines all StackElements to be managed by stack-based UI control.
	/// </summary>
	[DisallowMultipleComponent]
	public class StackElement : MonoBehaviour
	{
		#region Static members
		private static List<StackElement> s_stack;

		/// <summary>
		/// Returns the StackElement stack, creates one if there is none.
		/// </summary>
		public static List<StackElement> Stack
		{
			// The list is created lazily and shared by all elements.
			get { return s_stack ?? (s_stack = new List<StackElement>()); }
		}



		private static bool s_usingPortraitContent = false;

		/// <summary>
		/// Returns whether or not the current device is using the Portrait version of the screen.
		/// </summary>
		public static bool UsingPortraitContent
		{
			get { return s_usingPortraitContent; }
		}

		/// <summary>
		/// Returns if the StackElement stack has no elements.
		/// </summary>
		/// <returns>True when the stack is empty.</returns>
		public static bool IsStackEmpty()
		{
			return Stack.Count == 0;
		}

		/// <summary>
		/// Gets the current StackElement.
		/// </summary>
		public static StackElement currentElement
		{
			get { return GetElement(Stack.Count - 1); }
		}

		/// <summary>
		/// Gets the previous StackElement.
		/// </summary>
		public static StackElement previousElement
		{
			// This is the element directly under the top, or null when fewer than two elements are
			// on the stack.
			get { return GetElement(-1); }
		}

		/// <summary>
		/// Pushes a StackElement on top of the screenstack.
		/// </summary>
		/// <param name="a_element">StackElement to push.</param>
		/// <param name="a_willShow">False if no transition is required.</param>
		/// <param name="a_previousWillHide">True if previous screen has to be hidden.</param>
		public static void Push(StackElement a_element, bool a_willShow = true, bool a_previousWillHide = false)
		{
			if (a_element == null)
			{
				Debug.LogError("Trying to push a StackElement while the parameter is null!");
				return;
			}
			if (a_previousWillHide && currentElement != null)
			{
				currentElement.Hide();
			}
			// After Add, currentElement is the new element and previousElement is the one that was
			// on top. OnPushNative relies on this to deactivate the right one.
			Stack.Add(a_element);
			if (currentElement != null)
			{
				currentElement.OnPushNative();
			}
			if (a_willShow)
			{
				a_element.Show();
			}
		}

		/// <summary>
		/// Removes a StackElement from above the screenstack. Puts the previous one back in view, if there is an element there to show.
		/// </summary>
		/// <param name="a_willHide">False if no transition is required.</param>
		/// <param name="a_previousWillShow">False if no transition is required.</param>
		public static void Pop(bool a_willHide = true, bool a_previousWillShow = true)
		{
			if (IsStackEmpty())
			{
				Debug.LogWarning("Attempted to Pop an empty stack");
				return;
			}

			var poppedElement = currentElement;
			// This must run before RemoveAt. While the popped element is still on top,
			// previousElement resolves to the element below it, and that element gets activated.
			poppedElement.OnPopNative();
			if (a_willHide)
			{
				poppedElement.Hide();
			}

			Stack.RemoveAt(Stack.Count - 1);
			// currentElement is null here when the stack has just become empty.
			if (a_previousWillShow && currentElement != null)
			{
				currentElement.Show();
			}
		}

		/// <summary>
		/// Pops everything to Peek from first to last element in stack.
		/// </summary>
		public static void PopAll()
		{
			while (elementCount > 0)
			{
				Pop();
			}
		}

		/// <summary>
		/// Pops everything to the peek until the given StackElement, simulating a Stack.pop.
		/// </summary>
		/// <param name="a_lastElementToPop">Popping stops at this StackElement.</param>
		/// <param name="a_inclusive">If true, a_lastElementToPop is popped as well.</param>
		public static void PopAll(StackElement a_lastElementToPop, bool a_inclusive)
		{
			if (a_lastElementToPop == null)
			{
				Debug.LogWarning("PopAll called with an element to stop at, but the element is null");
				return;
			}

			// If a_lastElementToPop is not on the stack, this loop empties the whole stack.
			while (elementCount > 0)
			{
				if (CurrentElementEquals(a_lastElementToPop))
				{
					if (a_inclusive)
					{
						Pop();
					}
					break;
				}
				Pop();
			}
		}

		/// <summary>
		/// Returns the StackElement at a given index. Start at [0] for first added StackElement, or use negative numbers to start at the end.
		/// </summary>
		/// <param name="a_index">Index of the element</param>
		/// <returns>Returns null if index is invalid.</returns>
		public static StackElement GetElement(int a_index)
		{
			try
			{
				if (a_index < 0)
				{
					// Negative indexes count from below the top, not from the top. With Count 3,
					// -1 gives index 1, the element under the top, and -2 gives index 0. Any
					// out-of-range index returns null through the catch.
					a_index = Stack.Count - 1 + a_index;
				}
				return Stack[a_index];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Returns how many StackElements are currently on the stack
		/// </summary>
		public static int elementCount
		{
			get { return Stack.Count; }
		}

		/// <summary>
		/// Returns the first index of the StackElement, or -1 if not found.
		/// </summary>
		public static int IndexOf(StackElement a_element)
		{
			return Stack.IndexOf(a_element);
		}

		/// <summary>
		/// Returns the last index of the StackElement, or -1 if not found.
		/// </summary>
		public static int LastIndexOf(StackElement a_element)
		{
			// Returns the top-most occurrence, so StackIndex for an element pushed more than once
			// is its highest position.
			return IsStackEmpty() ? -1 : Stack.LastIndexOf(a_element);
		}

		/// <summary>
		/// Returns true if given StackElement is the same as the last added StackElement.
		/// </summary>
		public static bool CurrentElementEquals(StackElement a_element)
		{
			return a_element == currentElement;
		}

		/// <summary>
		/// Prints the entire StackElement stack to the console.
		/// </summary>
		public static void LogStack()
		{
			if (IsStackEmpty())
			{
				Debug.Log("StackElement stack is empty.");
				return;
			}

			Debug.Log("Current elements in StackElement stack:");
			foreach (StackElement element in Stack)
			{
				Debug.Log(element.ToString());
			}
		}
		#endregion

		#region Fields

		[SerializeField]
		protected string m_name;

		[SerializeField, TooltipAttribute("This stack element's ID, specifically for analytics tracking purposes. If empty, uses name instead.")]
		protected string m_id = "";

		protected bool m_active;

		[SerializeField, HideInInspector, TooltipAttribute("The type of the transition animation")]
		protected StackAnimation m_transitionAnimation = StackAnimation.None;

		[SerializeField, TooltipAttribute("If true, deactivating this stack element stops attached ui elements from receiving input.")]
		private bool m_toggleUiInput = true;

		protected bool m_inTransition;
		protected bool m_willBeShown;
		[SerializeField, HideInInspector]
		protected StackElementAnimParams[] m_showAnimations;
		[SerializeField, HideInInspector]
		protected StackElementAnimParams[] m_hideAnimations;
		[SerializeField, HideInInspector, TooltipAttribute("If true, use a seperate list of animations for the hide transition.")]
		protected bool m_hasHideAnimation;
		private float m_transitionStartTime;
		private List<Coroutine> m_activeAnimations;

		//Portrait or landscape version of the screen
		[SerializeField, HideInInspector, TooltipAttribute("If true, the content of this stack element depends on the screen rotation. Uses Landscape mode on non-mobile devices.")]
		private bool m_screenOrientatedContent;
		[SerializeField, HideInInspector]
		private GameObject m_portraitContent;
		[SerializeField, HideInInspector]
		private GameObject m_landscapeContent;

		//Variable for exit input
		[SerializeField, TooltipAttribute("If true, pops this element if escape is pressed and released.")]
		private bool m_exitIfEscapePressed;

		//Variables for Resolution checks
		protected Rect m_oldCanvasRect;
		protected Rect m_newCanvasRect;

		#endregion

		#region Properties

		// Give all StackElements a unique name to recognize them.
		public string screenName
		{
			get { return m_name; }
			set { m_name = value; }
		}

		// Give all StackElements an ID to recognize them, for analytical purposes.
		public string id
		{
			// Falls back to the name when no ID is set.
			get { return string.IsNullOrEmpty(m_id) ? m_name : m_id; }
		}

		// Returns true if this element is active.
		public bool isActive
		{
			get { return m_active; }
		}

		// Method to get the index of the current element in the Stack.
		public int StackIndex
		{
			get { return LastIndexOf(this); }
		}

		// If false, element is not part of the stack.
		public bool IsInStack
		{
			get { return StackIndex >= 0; }
		}

		// Returns true if this element is the current StackElement
		public bool IsCurrentScreen
		{
			get { return CurrentElementEquals(this); }
		}

		// The type of transition of this element. See StackAnimation type.
		public StackAnimation transitionAnimation
		{
			get { return m_transitionAnimation; }
		}

		// If true, this element will appear on screen. Starts becoming true as soon as transition is initiated.
		public bool willBeShown
		{
			get { return m_willBeShown; }
		}

		// Returns true if this element is animating.
		public bool isInTransition
		{
			get { return m_inTransition; }
		}

		// Returns true if this element is fully visible on screen.
		public bool isShown
		{
			// Shown and hidden are both false while a transition is running.
			get { return m_willBeShown && !isInTransition; }
		}

		// Returns true if this element is fully hidden.
		public bool isHidden
		{
			get { return !m_willBeShown && !isInTransition; }
		}

		// Calculates the time since the current transition started running.
		protected float timeSinceTransitionStart
		{
			get { return (Time.time - m_transitionStartTime); }
		}

		// If true, deactivating this stack element stops attached ui elements from receiving input.
		public bool toggleUiInput
		{
			get { return m_toggleUiInput; }
		}

		// If true, the content of this stack element depends on the screen rotation.
		public bool screenOrientatedContent
		{
			get { return m_screenOrientatedContent; }
		}

		// Content to show when in Portrait mode
		public GameObject portraitContent
		{
			get { return m_portraitContent; }
		}

		// Content to show when in Landscape mode
		public GameObject landscapeContent
		{
			get { return m_landscapeContent; }
		}

		// If true, pops this element if escape is pressed and released.
		public bool exitIfEscapePressed
		{
			get { return m_exitIfEscapePressed; }
		}

		#endregion

		#region MonoBehaviourMethods

		protected virtual void Awake()
		{
			Deactivate();
			m_oldCanvasRect = GetCanvasRect();
			m_newCanvasRect = m_oldCanvasRect;
			// The list must exist before Reset, because Reset runs InstantHide and
			// InitiateTransition, and those add to and clear this list.
			m_activeAnimations = new List<Coroutine>();
			// Every element starts fully hidden, in the final frame of its hide animation, and
			// with input blocked.
			Reset();
		}

		protected virtual void Update()
		{
			CheckDisplayedContentUpdate();
			HandleEscapeInput();
			ResolutionCheck();
		}

		protected virtual void LateUpdate()
		{
			EscapePopCheck();
		}

		#endregion

		#region PublicActionMethods
		// Action used to Push this StackElement to the stack
		public void ActionPush()
		{
			Push(this);
			// Only this overload logs a screen change for analytics.
			AnalyticsManager.LogScreenChange(currentElement.id, "");
		}

		// Action used to Push this StackElement to the stack, choosing to show its content
		public void ActionPush(bool a_show)
		{
			Push(this, a_show);
		}

		// Push this element to the top of the stack, choosing to show the content and whether the previous element will be hidden.
		public void ActionPush(bool a_show, bool a_hidePrevious)
		{
			Push(this, a_show, a_hidePrevious);
		}

		// Push this element to the top of the stack without transition animations.
		public void ActionPushWithoutTransitions()
		{
			ActionPush(false);
		}

		// Push this element to the top of the stack and hide the previous element.
		public void ActionPushHidePrevious()
		{
			ActionPush(true, true);
		}

		// Action used to pop the current StackElement from the stack
		public void ActionPop()
		{
			// Only pops when this element is on top. The overloads below skip silently instead of
			// logging a warning.
			if (IsCurrentScreen)
			{
				Pop();
			}
			else
			{
				Debug.LogWarning("Attempted to pop a stack element while it was not the last in the stack. Element: " + this.ToString());
			}
		}

		// Action used to pop the current StackElement from the stack, choosing whether to hide it.
		public void ActionPop(bool a_hide)
		{
			if (IsCurrentScreen)
			{
				Pop(a_hide);
			}
		}

		// Action used to pop the current StackElement from the stack, choosing whether to hide the element and show the previous.
		public void ActionPop(bool a_hide, bool a_showPrevious)
		{
			if (IsCurrentScreen)
			{
				Pop(a_hide, a_showPrevious);
			}
		}

		// Pop this element from the top of the stack without hiding.
		public void ActionPopShown()
		{
			ActionPop(false);
		}

		// Pop this element from the top of the stack without showing the element below.
		public void ActionPopHidePrevious()
		{
			ActionPop(true, false);
		}

		// Pop this element from the top of the stack without transition animations.
		public void ActionPopWithoutTransitions()
		{
			ActionPop(false, false);
		}

		// Pops the current element of the stack, whichever element calls this.
		public void ActionPopAny()
		{
			// Pops whatever element is on top, even when it is not this one.
			Pop();
		}

		// Action used to pop all StackElements, effectively resetting the stack
		public void ActionPopAll()
		{
			PopAll();
		}

		// Action used to pop all StackElements until a certain element
		public void ActionPopAllUpTo(StackElement a_lastElementToPop, bool a_inclusive)
		{
			PopAll(a_lastElementToPop, a_inclusive);
		}

		// Action used for debugging, prints the entire current StackElement stack to the console
		public void ActionLogStack()
		{
			LogStack();
		}
		#endregion

		#region MiscellaneousMethods
		/// <summary>
		/// Activates this StackElement, letting it receive input.
		/// </summary>
		public void Activate()
		{
			SetActivated(true);
			OnActivateNative();
		}

		/// <summary>
		/// Deactivates this StackElement, stopping it from receiving input.
		/// </summary>
		public void Deactivate()
		{
			SetActivated(false);
			OnDeactivateNative();
		}

		/// <summary>
		/// Shows this StackElement while calling all pertinent callbacks.
		/// </summary>
		public void Show()
		{
			OnShowNative();
			InitiateTransition(true);
		}

		/// <summary>
		/// Hides this StackElement while calling all pertinent callbacks.
		/// </summary>
		public void Hide()
		{
			OnHideNative();
			InitiateTransition(false);
		}

		/// <summary>
		/// Instantly jumps to last frame of show-animation.
		/// </summary>
		public void InstantShow()
		{
			// Starts the transition, then jumps every show animation to its last frame, which also
			// runs PostTransition.
			Show();
			FinishActiveTransition();
		}

		/// <summary>
		/// Instantly jumps to last frame of hide-animation.
		/// </summary>
		public void InstantHide()
		{
			Hide();
			FinishActiveTransition();
		}

		/// <summary>
		/// Makes this StackElement's transition finish instantaneously, resetting all members to the state in which the transition would end.
		/// </summary>
		public virtual void FinishActiveTransition()
		{
			bool wasInTransition = isInTransition;
			AbortTransition();

			// Uses the same branch condition as InitiateTransition, so the final frame matches the
			// animations that were started.
			if (m_hasHideAnimation && !m_willBeShown)
			{
				foreach (StackElementAnimParams anim in m_hideAnimations)
				{
					ToFinalTransitionFrame(anim);
				}
			}
			else
			{
				foreach (StackElementAnimParams anim in m_showAnimations)
				{
					ToFinalTransitionFrame(anim);
				}
			}
			// Ends as the animations would have: activated or deactivated, with OnTransitionEnd.
			if (wasInTransition)
			{
				PostTransition();
			}
		}

		/// <summary>
		/// Aborts the animation cycle if one is in progress.
		/// </summary>
		public void AbortTransition()
		{
			if (!isInTransition)
			{
				return;
			}

			m_inTransition = false;
			// This stops every coroutine on this component, including any started by subclasses.
			StopAllCoroutines();
			m_activeAnimations.Clear();
			// OnTransitionAborted is only called when a transition was actually running.
			OnTransitionAborted();
		}

		public virtual void Reset()
		{
			InstantHide();
		}

		/// <summary>
		/// Jumps the given Animation to its final frame, regardless of where this StackElement is in the current transition.
		/// </summary>
		/// <param name="a_animParams">The Animation to jump to its end state.</param>
		public void ToFinalTransitionFrame(StackElementAnimParams a_animParams)
		{
			ToFinalFrame(a_animParams);
		}

		#endregion

		public override string ToString()
		{
			return base.ToString()
				+ ", Name: " + m_name
				+ ", Track ID: " + m_id
				+ ", Active: " + m_active;
		}

		#region VirtualCallbacks

		protected virtual void OnPush() { }
		protected virtual void OnPop() { }
		protected virtual void OnActivate() { }
		protected virtual void OnDeactivate() { }
		protected virtual void OnShow() { }
		protected virtual void OnHide() { }
		protected virtual void OnTransitionStart() { }

		protected virtual IEnumerator OnTransitionPreWait(StackElementAnimParams a_animParams)
		{
			yield return true;
		}

		protected virtual IEnumerator OnTransitionPreAnimate(StackElementAnimParams a_animParams)
		{
			yield return true;
		}

		protected virtual IEnumerator OnTransitionPostAnimate()
		{
			yield return true;
		}

		protected virtual IEnumerator OnTransitionPostFinalFrame(StackElementAnimParams a_animParams)
		{
			yield return true;
		}

		protected virtual void OnTransitionEnd() { }
		protected virtual void OnTransitionAborted() { }
		protected virtual void OnDisplayedContentUpdated() { }
		protected virtual void OnEscaped() { }
		protected virtual void OnResolutionChanged() { }

		#endregion

		#region NativeCallbacks
		protected Rect GetCanvasRect()
		{
			Canvas canvas = GetComponentInParent<Canvas>();
			if (canvas != null)
			{
				return canvas.GetComponent<RectTransform>().rect;
			}
			return new Rect();
		}

		private void OnPushNative()
		{
			StackElement prev = previousElement;
			// The check against this prevents deactivating the element itself when it is pushed
			// twice in a row.
			if (prev != null && prev != this)
			{
				prev.Deactivate();
			}
			OnPush();
		}

		private void OnPopNative()
		{
			StackElement prev = previousElement;
			if (prev != null)
			{
				prev.Activate();
			}
			OnPop();
		}

		private void OnActivateNative()
		{
			OnActivate();
		}

		private void OnDeactivateNative()
		{
			OnDeactivate();
		}

		private void OnShowNative()
		{
			OnShow();
		}

		private void OnHideNative()
		{
			OnHide();
		}

		private void OnDisplayedContentUpdatedNative()
		{
			OnDisplayedContentUpdated();
		}

		/// <summary>
		/// Calls OnEscaped, then pops this element if it is still the current one, so an override
		/// that pops it already is not popped twice.
		/// </summary>
		protected virtual void OnEscapedNative()
		{
			OnEscaped();
			if (IsCurrentScreen)
			{
				Pop();
			}
		}

		private void OnResolutionChangedNative()
		{
			// The current rect becomes the old one before it is re-read. SlideScreenSizeUpdate
			// needs both values to scale the position.
			m_oldCanvasRect = m_newCanvasRect;
			m_newCanvasRect = GetCanvasRect();
			if (transitionAnimation == StackAnimation.Slide)
			{
				SlideScreenSizeUpdate();
			}
			OnResolutionChanged();
		}

		private void InitiateTransition(bool a_isDisplayed)
		{
			// Any running transition is cut off mid-way. Positions stay wherever they were, and
			// the new transition continues from there.
			AbortTransition();
			m_willBeShown = a_isDisplayed;
			m_inTransition = true;

			OnTransitionStart();
			// The start time is taken after OnTransitionStart, and the time limit in
			// HasReachedTargetTime is measured from here.
			m_transitionStartTime = Time.time;

			if (m_hasHideAnimation && !a_isDisplayed)
			{
				for (int i = 0; i < m_hideAnimations.Length; i++)
				{
					Coroutine coroutine = StartCoroutine(Transition(m_hideAnimations[i], i));
					if (gameObject.activeInHierarchy)
					{
						m_activeAnimations.Add(coroutine);
					}

				}
			}
			else
			{
				for (int i = 0; i < m_showAnimations.Length; i++)
				{
					Coroutine coroutine = StartCoroutine(Transition(m_showAnimations[i], i));
					if (gameObject.activeInHierarchy)
					{
						m_activeAnimations.Add(coroutine);
					}
				}
			}

			// No coroutine was recorded, either because the arrays are empty or because the object
			// is inactive. Finish at once so the element still ends activated or deactivated.
			if (m_activeAnimations.Count == 0)
			{
				PostTransition();
			}
		}

		private IEnumerator Transition(StackElementAnimParams a_animParams, int coroutineIndex)
		{
			yield return OnTransitionPreWait(a_animParams);
			yield return new WaitForSeconds(a_animParams.timeTillStart);
			yield return OnTransitionPreAnimate(a_animParams);
			// Parameters are filled in before Animate reads them by index.
			ValidateAnimationParameters(a_animParams);
			yield return Animate(a_animParams);
			yield return OnTransitionPostAnimate();
			ToFinalTransitionFrame(a_animParams);
			yield return OnTransitionPostFinalFrame(a_animParams);
			// coroutineIndex is the loop index from InitiateTransition. Coroutines are added to
			// m_activeAnimations in that same order, so entry i belongs to animation i.
			// PostTransition runs only once every entry has been set to null.
			EndOfRoutine(coroutineIndex);
		}

		private void EndOfRoutine(int coroutineIndex)
		{
			//Remove the coroutine from the active animations. 
			m_activeAnimations[coroutineIndex] = null;

			//Check if all active animations are finished
			bool isFinished = true;
			foreach (Coroutine animation in m_activeAnimations)
			{
				if (animation != null)
				{
					isFinished = false;
					break;
				}
			}

			if (isFinished)
			{
				PostTransition();
			}
		}

		protected virtual void PostTransition()
		{

			m_activeAnimations.Clear();
			m_inTransition = false;
			// Input is enabled only when the element ends shown, and disabled when it ends hidden.
			if (m_willBeShown)
			{
				Activate();
			}
			else
			{
				Deactivate();
			}
			OnTransitionEnd();
		}

		private void SetActivated(bool isActivated)
		{
			// When toggleUiInput is set, a CanvasGroup on this object is required. m_active is
			// updated even when it is missing.
			if (m_toggleUiInput)
			{
				var canvasGroup = GetComponent<CanvasGroup>();
				if (canvasGroup != null)
				{
					canvasGroup.blocksRaycasts = isActivated;
				}
				else
				{
					Debug.LogError("Trying to " + (isActivated ? "activate" : "deactivate") + " stack element, but no CanvasGroup component could be found! StackElement object: " + gameObject.name);
				}
			}

			m_active = isActivated;
		}

		// Checks for input if the screen orientation has changed.
		private void CheckDisplayedContentUpdate()
		{
			if (!m_screenOrientatedContent)
			{
				return;
			}

			// There are two orientation types to represent portrait. One which has the top screen at the top, and visa versa.
			if (Input.deviceOrientation == DeviceOrientation.Portrait || Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
			{
				// This flag is static and shared by every element. FaceUp, FaceDown and Unknown
				// orientations leave it unchanged.
				s_usingPortraitContent = true;
			}
			else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			{
				s_usingPortraitContent = false;
			}

			// This always updates, in case this is the first StackElement to be displayed in the game. It would not react to a change of s_usingPortraitContent otherwise.
			UpdateDisplayedContent();
		}

		// Updates the displayed content between potrait and landscape.
		private void UpdateDisplayedContent()
		{
			OnDisplayedContentUpdatedNative();
		}

		// This method detects when the escape key is released while this element is active.
		private bool m_shouldEscape;
		private void HandleEscapeInput()
		{
			if (isActive && exitIfEscapePressed && Input.GetKeyUp(KeyCode.Escape))
			{
				m_shouldEscape = true;
			}
		}

		// Testing if this element should handle the escape now.
		private void EscapePopCheck()
		{
			if (m_shouldEscape)
			{
				OnEscapedNative();
				m_shouldEscape = false;
			}
		}

		private float previousAspectRatio;

		// Ratio builds upon width / height
		private void ResolutionCheck()
		{
			// previousAspectRatio starts at 0, so the first Update always counts as a resolution
			// change. Example: 1920 / 1080 gives about 1.778.
			float currentAspectRatio = (float)Screen.width / Screen.height;
			if (!previousAspectRatio.Equals(currentAspectRatio))
			{
				previousAspectRatio = currentAspectRatio;
				OnResolutionChangedNative();
			}
		}

		#endregion

		#region AnimationMethods

		private Transform GetAnimationTarget(StackElementAnimParams a_animParams)
		{
			return a_animParams.target != null ? a_animParams.target : transform;
		}

		public IEnumerator Animate(StackElementAnimParams a_animParams)
		{
			switch (a_animParams.transitionType)
			{
				case StackAnimation.Custom:
					yield return AnimateCustom(a_animParams);
					break;
				case StackAnimation.Slide:
					yield return AnimateSlide(a_animParams);
					break;
				case StackAnimation.Translate:
					yield return AnimateTranslate(a_animParams);
					break;
				case StackAnimation.Scale:
					yield return AnimateScale(a_animParams);
					break;
				case StackAnimation.Rotate:
					yield return AnimateRotation(a_animParams);
					break;
				case StackAnimation.FadeUi:
					yield return AnimateFadeUi(a_animParams);
					break;
			}

			yield return true;
		}

		protected void ToFinalFrame(StackElementAnimParams a_animParams)
		{
			ValidateAnimationParameters(a_animParams);
			switch (a_animParams.transitionType)
			{
				case StackAnimation.Custom:
					FinalFrameCustom(a_animParams);
					break;
				case StackAnimation.Slide:
					FinalFrameSlide(a_animParams);
					break;
				case StackAnimation.Translate:
					FinalFrameTranslate(a_animParams);
					break;
				case StackAnimation.Scale:
					FinalFrameScale(a_animParams);
					break;
				case StackAnimation.Rotate:
					FinalFrameRotate(a_animParams);
					break;
				case StackAnimation.FadeUi:
					FinalFrameFadeUi(a_animParams);
					break;
			}
		}

		protected bool HasReachedTarget(StackElementAnimParams a_animParams)
		{
			//Default time check
			if (HasReachedTargetTime(a_animParams))
			{
				return true;
			}

			switch (a_animParams.transitionType)
			{
				case StackAnimation.Custom:
					return HasReachedTargetCustom(a_animParams);
				case StackAnimation.Translate:
					return HasReachedTargetTranslate(a_animParams);
				case StackAnimation.Scale:
					return HasReachedTargetScale(a_animParams);
				case StackAnimation.Rotate:
					return HasReachedTargetRotation(a_animParams);
				case StackAnimation.FadeUi:
					return HasReachedTargetFadeUi(a_animParams);
				default:
					return false;
			}
		}

		protected void ValidateAnimationParameters(StackElementAnimParams a_animParams)
		{
			switch (a_animParams.transitionType)
			{
				case StackAnimation.Custom:
					ValidateAnimationParametersCustom(a_animParams);
					break;
				case StackAnimation.Slide:
					FillVectorParams(a_animParams, 1, Vector3.right);
					break;
				case StackAnimation.Translate:
					ValidateAnimationParametersTranslate(a_animParams);
					break;
				case StackAnimation.Scale:
					ValidateAnimationParametersScale(a_animParams);
					break;
				case StackAnimation.Rotate:
					ValidateAnimationParametersRotation(a_animParams);
					break;
				case StackAnimation.FadeUi:
					ValidateAnimationParametersFadeUi(a_animParams);
					break;
			}
		}

		/// <summary>
		/// Reads per-axis targets from the params. boolParams[0..2] pick which of x, y, z are
		/// driven. floatParams[0..2] hold the shown values and floatParams[3..5] the hidden values.
		/// Axes that are not selected keep their value from baseVector. Example: bools (true,
		/// false, false), float[3] = 500, hiding, base (10, 20, 0) gives (500, 20, 0).
		/// </summary>
		protected Vector3 TargetPerAxis(StackElementAnimParams a_animParams, Vector3 baseVector, bool a_willBeShown) {
			var target = baseVector;
			int index = a_willBeShown ? 0 : 3;
			for (int i = 0; i < 3; i++)
			{
				if (a_animParams.boolParams[i])
				{
					switch (i)
					{
						case 0:
							target.x = a_animParams.floatParams[i + index];
							break;
						case 1:
							target.y = a_animParams.floatParams[i + index];
							break;
						case 2:
							target.z = a_animParams.floatParams[i + index];
							break;
					}
				}
			}
			return target;
		}

		protected bool HasReachedTargetTime(StackElementAnimParams a_animParams)
		{
			//If we did not reach target time yet, we should continue waiting.
			return timeSinceTransitionStart >= (a_animParams.transitionTime + a_animParams.timeTillStart);
		}

		// Fills in empty entries so the parameters can be used.
		protected void FillBoolParams(StackElementAnimParams a_animParams, int count, bool value)
		{
			while (a_animParams.boolParams.Count < count)
			{
				a_animParams.boolParams.Add(value);
			}
		}

		// Fills in empty entries so the parameters can be used.
		protected void FillIntParams(StackElementAnimParams a_animParams, int count, int value)
		{
			while (a_animParams.intParams.Count < count)
			{
				a_animParams.intParams.Add(value);
			}
		}

		// Fills in empty entries so the parameters can be used.
		protected void FillFloatParams(StackElementAnimParams a_animParams, int count, float value)
		{
			while (a_animParams.floatParams.Count < count)
			{
				a_animParams.floatParams.Add(value);
			}
		}

		// Fills in empty entries so the parameters can be used.
		protected void FillVectorParams(StackElementAnimParams a_animParams, int count, Vector3 value)
		{
			while (a_animParams.vectorParams.Count < count)
			{
				a_animParams.vectorParams.Add(value);
			}
		}

		// Fills in empty entries so the parameters can be used.
		protected void FillStringParams(StackElementAnimParams a_animParams, int count, string value)
		{
			while (a_animParams.stringParams.Count < count)
			{
				a_animParams.stringParams.Add(value);
			}
		}

		// Fills in empty entries so the parameters can be used.
		protected void FillAxisSelectedParams(StackElementAnimParams a_animParams)
		{
			FillBoolParams(a_animParams, 3, false);
			// Fills in 3 axis-selection bools, all off, and 6 floats: shown values for x, y, z,
			// then hidden values for x, y, z.
			FillFloatParams(a_animParams, 6, 0);
		}

		// Uses a tolerance to determine if two floats are equal or small enough to ignore the difference.
		protected bool NearlyEqual(float a, float b, float tolerance = 0.0001f)
		{
			return Mathf.Abs(a - b) <= tolerance;
		}

		#endregion

		#region Enum

		public enum StackAnimation
		{
			None,
			Custom,
			Slide,
			Translate,
			Scale,
			Rotate,
			FadeUi
		}

		#endregion

		#region CustomStackElementMethods

		// Animation coroutine for custom animation
		protected virtual IEnumerator AnimateCustom(StackElementAnimParams a_animParams)
		{
			yield return true;
		}

		// Final frame method for custom animation
		protected virtual void FinalFrameCustom(StackElementAnimParams a_animParams)
		{
		}

		// Returns true when the custom animation has reached its target
		protected virtual bool HasReachedTargetCustom(StackElementAnimParams a_animParams)
		{
			return false;
		}

		protected virtual void ValidateAnimationParametersCustom(StackElementAnimParams a_animParams)
		{
		}

		#endregion

		#region TranslateMethods

		protected Vector3 TargetTranslate(StackElementAnimParams a_animParams, bool a_willBeShown)
		{
			return TargetPerAxis(a_animParams, GetAnimationTarget(a_animParams).localPosition, a_willBeShown);
		}

		protected bool HasReachedTargetTranslate(StackElementAnimParams a_animParams)
		{
			return GetAnimationTarget(a_animParams).localPosition == TargetTranslate(a_animParams, m_willBeShown);
		}

		protected IEnumerator AnimateTranslate(StackElementAnimParams a_animParams)
		{
			float speed;
			if (a_animParams.transitionTime.Equals(0))
			{
				speed = float.PositiveInfinity;
			}
			else
			{
				// Speed is the full shown-to-hidden distance divided by transitionTime, so each
				// transition takes about transitionTime no matter where it starts. Example: shown
				// x = 0, hidden x = 500, transitionTime 0.5 gives 1000 units per second. A
				// transitionTime of 0 gives infinite speed, so MoveTowards reaches the target in a
				// single step.
				speed = (TargetTranslate(a_animParams, true) - TargetTranslate(a_animParams, false)).magnitude / a_animParams.transitionTime;
			}
			var animTarget = GetAnimationTarget(a_animParams);
			while (!HasReachedTarget(a_animParams))
			{
				Vector3 target = TargetTranslate(a_animParams, m_willBeShown);
				animTarget.localPosition = Vector3.MoveTowards(animTarget.localPosition, target, speed * Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
		}

		protected void FinalFrameTranslate(StackElementAnimParams a_animParams)
		{
			GetAnimationTarget(a_animParams).localPosition = TargetTranslate(a_animParams, m_willBeShown);
		}

		protected void ValidateAnimationParametersTranslate(StackElementAnimParams a_animParams)
		{
			FillAxisSelectedParams(a_animParams);
		}

		#endregion

		#region ScaleMethods

		protected Vector3 TargetScale(StackElementAnimParams a_animParams, bool a_willBeShown)
		{
			return TargetPerAxis(a_animParams, GetAnimationTarget(a_animParams).localScale, a_willBeShown);
		}

		protected bool HasReachedTargetScale(StackElementAnimParams a_animParams)
		{
			return GetAnimationTarget(a_animParams).localScale == TargetScale(a_animParams, m_willBeShown);
		}

		protected IEnumerator AnimateScale(StackElementAnimParams a_animParams)
		{
			float speed;
			if (a_animParams.transitionTime.Equals(0))
			{
				speed = float.PositiveInfinity;
			}
			else
			{
				speed = (TargetScale(a_animParams, true) - TargetScale(a_animParams, false)).magnitude / a_animParams.transitionTime;
			}
			var targetTransform = GetAnimationTarget(a_animParams);
			while (!HasReachedTarget(a_animParams))
			{
				Vector3 target = TargetScale(a_animParams, m_willBeShown);
				targetTransform.localScale = Vector3.MoveTowards(targetTransform.localScale, target, speed * Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
		}

		protected void FinalFrameScale(StackElementAnimParams a_animParams)
		{
			GetAnimationTarget(a_animParams).localScale = TargetScale(a_animParams, m_willBeShown);
		}

		protected void ValidateAnimationParametersScale(StackElementAnimParams a_animParams)
		{
			FillAxisSelectedParams(a_animParams);
		}

		#endregion

		#region RotateMethods

		protected Quaternion TargetRotate(StackElementAnimParams a_animParams, bool a_willBeShown)
		{
			return Quaternion.Euler(TargetPerAxis(a_animParams, GetAnimationTarget(a_animParams).localRotation.eulerAngles, a_willBeShown));
		}

		protected bool HasReachedTargetRotation(StackElementAnimParams a_animParams)
		{
			return GetAnimationTarget(a_animParams).localRotation == TargetRotate(a_animParams, m_willBeShown);
		}

		protected IEnumerator AnimateRotation(StackElementAnimParams a_animParams)
		{
			float speed;
			if (a_animParams.transitionTime.Equals(0))
			{
				speed = float.PositiveInfinity;
			}
			else
			{
				// The angular speed is the angle between the shown and hidden rotations, divided by
				// transitionTime.
				speed = Quaternion.Angle(TargetRotate(a_animParams, true), TargetRotate(a_animParams, false)) / a_animParams.transitionTime;
			}
			var transformTarget = GetAnimationTarget(a_animParams);
			while (!HasReachedTarget(a_animParams))
			{
				Quaternion target = TargetRotate(a_animParams, m_willBeShown);
				transformTarget.localRotation = Quaternion.RotateTowards(transformTarget.localRotation, target, speed * Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
		}

		protected void FinalFrameRotate(StackElementAnimParams a_animParams)
		{
			GetAnimationTarget(a_animParams).localRotation = TargetRotate(a_animParams, m_willBeShown);
		}

		protected void ValidateAnimationParametersRotation(StackElementAnimParams a_animParams)
		{
			FillAxisSelectedParams(a_animParams);
		}

		#endregion

		#region SlideMethods

		protected Vector3 TargetSlide(StackElementAnimParams a_animParams, bool a_willBeShown)
		{
			Vector3 direction = a_animParams.vectorParams[0];

			// If direction is non-uniform, normalize it.
			float max = Mathf.Abs(direction.x);
			if (Mathf.Abs(direction.y) > max) max = Mathf.Abs(direction.y);
			if (!max.Equals(0)) direction = direction / max;
			else direction = Vector3.right;

			Vector3 target;
			if (a_willBeShown)
			{
				// The shown position is the local origin. z is kept from the current position in
				// both the shown and hidden cases.
				target = new Vector3(0, 0, GetAnimationTarget(a_animParams).localPosition.z);
			}
			else
			{
				target = new Vector3(m_newCanvasRect.width * direction.x, m_newCanvasRect.height * direction.y, GetAnimationTarget(a_animParams).localPosition.z);
			}
			return target;
		}

		protected IEnumerator AnimateSlide(StackElementAnimParams a_animParams)
		{
			Vector3 targetShow = TargetSlide(a_animParams, true);
			Vector3 targetHide = TargetSlide(a_animParams, false);
			// The target is fixed when the slide starts. A resolution change mid-slide only
			// updates the final frame.
			Vector3 target = m_willBeShown ? targetShow : targetHide;
			float speed;
			if (a_animParams.transitionTime.Equals(0))
			{
				speed = float.PositiveInfinity;
			}
			else
			{
				speed = (targetShow - targetHide).magnitude / a_animParams.transitionTime;
			}
			var transformTarget = GetAnimationTarget(a_animParams);
			while (!HasReachedTarget(a_animParams))
			{
				transformTarget.localPosition = Vector3.MoveTowards(transformTarget.localPosition, target, speed * Time.deltaTime);
				yield return new WaitForEndOfFrame();
			}
		}

		protected void FinalFrameSlide(StackElementAnimParams a_animParams)
		{
			GetAnimationTarget(a_animParams).localPosition = TargetSlide(a_animParams, m_willBeShown);
		}

		protected void SlideScreenSizeUpdate()
		{
			// Rescales the position proportionally to the new canvas size. Example: x = 800 on an
			// old width of 800 becomes x = 1000 on a new width of 1000.
			Vector3 newPos = new Vector3(
				transform.localPosition.x / m_oldCanvasRect.width * m_newCanvasRect.width,
				transform.localPosition.y / m_oldCanvasRect.height * m_newCanvasRect.height,
				transform.localPosition.z);

			transform.localPosition = newPos;
		}
		#endregion

		#region FadeUiMethods
		protected float TargetFadeUi(StackElementAnimParams a_animParams, bool a_willBeShown)
		{
			// floatParams[0] is the shown alpha and floatParams[1] is the hidden alpha. Both
			// default to 1 when filled in.
			return a_animParams.floatParams[a_willBeShown ? 0 : 1];
		}

		protected bool HasReachedTargetFadeUi(StackElementAnimParams a_animParams)
		{
			var canvasGroup = GetAnimationTarget(a_animParams).GetComponent<CanvasGroup>();
			// When the target has no CanvasGroup, this counts as reached, so the fade ends
			// immediately.
			return canvasGroup != null ? canvasGroup.alpha.Equals(TargetFadeUi(a_animParams, m_willBeShown)) : true;
		}

		protected IEnumerator AnimateFadeUi(StackElementAnimParams a_animParams)
		{
			float speed;
			if (a_animParams.transitionTime.Equals(0))
			{
				speed = float.PositiveInfinity;
			}
			else
			{
				speed = Mathf.Abs(TargetFadeUi(a_animParams, true) - TargetFadeUi(a_animParams, false)) / a_animParams.transitionTime;
			}
			var group = GetAnimationTarget(a_animParams).GetComponent<CanvasGroup>();
			if (group != null)
			{
				while (!HasReachedTarget(a_animParams))
				{
					float target = TargetFadeUi(a_animParams, m_willBeShown);
					group.alpha = Mathf.MoveTowards(group.alpha, target, speed * Time.deltaTime);
					yield return new WaitForEndOfFrame();
				}
			}
		}

		protected void FinalFrameFadeUi(StackElementAnimParams a_animParams)
		{
			var group = GetAnimationTarget(a_animParams).GetComponent<CanvasGroup>();
			if (group != null)
			{
				group.alpha = TargetFadeUi(a_animParams, m_willBeShown);
			}
		}

		protected void ValidateAnimationParametersFadeUi(StackElementAnimParams a_animParams)
		{
			FillFloatParams(a_animParams, 2, 1f);
		}
		#endregion
	}

}
