/*
 * Runs the home menu as a small state machine over MenuState, where the private state field
 * decides what Escape does and what the left and right buttons mean. Each transition pairs
 * LeanTween animations of mainUIElements with a background move, an interactivity toggle and an
 * analytics screen-change log. Starting a level creates a LevelHolder and asks SceneLoader to
 * load. The static menuStateToLoad outlives scene reloads, so Start can reopen the play layout or
 * a panel once stored credentials are present. ToggleInteractivity flips button states rather than
 * setting them, so open and close paths must call it in pairs. A PlayerPrefs launch counter
 * decides when the feedback prompt appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Firebase.Analytics;
using System.Text;
using nl.SOLLETIX.UI;
using nl.SOLLETIX.Managers;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.UI.Profile;
using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI.CommunityLevels;

namespace nl.SOLLETIX.FlippedOut.UI.Home
{
	/// <summary>
	/// HomeUI Class - Handles most Home UI Elements
	/// </summary>
	public class HomeUI : MonoBehaviour, IDataShower
    {
		#region Enums
		/// <summary>
		/// The screen currently shown. Update's Escape handling and LeftClicked/RightClicked branch
		/// on it, and menuStateToLoad uses the same values across scene loads.
		/// </summary>
		public enum MenuState { HOME, PLAY, COMMUNITY, SAVED, SETTINGS }

        /// <summary>
        /// Values are cast to int to index mainUIElements, so the inspector array must follow this
        /// order: LEFT 0, CENTRE 1, RIGHT 2, BACK 3, SETTINGS 4, PROFILE 5, LOGOUT 6. NONE (7) is
        /// only passed to AnimateButtons to zoom nothing and is never used as an index.
        /// </summary>
        public enum UIElements
        {
            LEFT,
            CENTRE,
            RIGHT,
			BACK,
			SETTINGS,
			PROFILE,
			LOGOUT,
			NONE
        };
		#endregion

		#region Properties
		[Tooltip("The community panel")]
        [SerializeField]
        private StackElement pn_Community;

        [Tooltip("The saved levels panel")]
        [SerializeField]
        private StackElement pn_SavedLevels;

        [Tooltip("The feedback panel")]
        [SerializeField]
        public GameObject pn_Feedback;
        [SerializeField]
        private StackElement pn_Settings;

		[Header("UI Elements")]
		[Tooltip("Left, Centre, Right, Back, Settings, Profile buttons")]
        [SerializeField]
        private GameObject[] mainUIElements;

        [Tooltip("Username text"), SerializeField]
        private Text txt_UserName;

        [Tooltip("The images for the left and right buttons"), SerializeField]
        private Image img_LeftIcon;

        [Tooltip("The images for the left and right buttons"), SerializeField]
        private Image img_RightIcon;

        [Tooltip("The slider for the continue button"), SerializeField]
        private Slider sldr_Level;

        [Tooltip("The level text for the continue button"), SerializeField]
        private Text txt_Level;

        [Tooltip("The community back button"),SerializeField]
        private Button btn_communityBack;

        [Tooltip("The saved levels back button"), SerializeField]
        private Button btn_savedLevels;

		[Header("Icon Sprites")]
        [Tooltip("Create sprite"), SerializeField]
        private Sprite spr_Create;

		[Tooltip("Community sprite"), SerializeField]
        private Sprite spr_Community;

		[Tooltip("Random sprite"), SerializeField]
        private Sprite spr_Random;

		[Tooltip("Continue sprite"), SerializeField]
        private Sprite spr_Continue;

		[Header("Other")]
		[Tooltip("The camera"), SerializeField]
        private Camera mainCamera;

        [Tooltip("The background"), SerializeField]
        private Transform background;

        [Tooltip("The blur image"), SerializeField]
        private GameObject img_Blur;

		public static UserInfoData user;

		/// <summary>
		/// Static, so it keeps its value when the Home scene reloads. It is set to PLAY just before
		/// a level loads and reset to HOME after Start restores SAVED or COMMUNITY, or after any
		/// Escape press that does not quit.
		/// </summary>
		public static MenuState menuStateToLoad;

		HomeUIAnimations animations;

        #region Private variables
        /// <summary>
        /// Filled by SetButtonPositions. BackClicked tweens LEFT and RIGHT back to these points, so
        /// they must be captured before the first Play/Back cycle; otherwise they keep
        /// Vector3.zero.
        /// </summary>
        private Vector3 leftStartingPos;
        private Vector3 centreStartingPos;
        private Vector3 rightStartingPos;

        /// <summary>
        /// Orthographic size recorded by SetButtonPositions and written back to the camera by
        /// ResetEverything and BackFromSaved.
        /// </summary>
        private float cameraSize;
        [SerializeField] private ProfileBoard profile;

		private MenuState state;

        /// <summary>
        /// Looked up in Start from the panels' parents. Each is enabled when its panel opens and
        /// disabled on the way back, so Start must run before any click handler uses them.
        /// </summary>
        private Canvas communityCanvas;
        private Canvas levelCanvas;
		#endregion
		#endregion

		#region Methods and Subroutines
		public void DeleteView()
        {
        }

        /// <summary>
        /// Ignores data and args and only asks the profile board to populate itself with nulls.
        /// </summary>
        public void PopulateView(UIData data, object[] args = null)
        {
            profile.PopulateView(null, null);
        }

        public void PopulateViews(UIData[] data, object[] args = null)
        {
        }


        /// <summary>
        /// Truncates the slider value to an int, so 12.0 produces a blank line, "LEVEL", another
        /// blank line, then 12 inside a size-70 rich-text tag.
        /// </summary>
        public void ChangeSliderText(Text text)
        {
            text.text = "\nLEVEL\n\n<size=70>"+(int)sldr_Level.value+"</size>";
        }
        #region MonoBehaviors
        private void Start()
        {
            GameController.SetLevelOptions(-1, false, false);
            communityCanvas = pn_Community.GetComponentInParent<Canvas>();
            levelCanvas = pn_SavedLevels.GetComponentInParent<Canvas>();
            // This flips every main button relative to LEFT's current interactable value. The
            // SAVED and COMMUNITY branches below flip again, which cancels this call.
            ToggleInteractivity();
            StackElement home = GetComponent<StackElement>();
            home.ActionPush();
            // A missing key is stored as 1, so on first run the slider's max and value are 1
            // rather than GetInt's default 0.
            if (!PlayerPrefs.HasKey("KEY_LEVEL"))
            {
                PlayerPrefs.SetInt("KEY_LEVEL", 1);
            }
            // The highest stored level is both the upper bound and the starting value, so the
            // slider opens on the latest level.
            sldr_Level.maxValue = PlayerPrefs.GetInt("KEY_LEVEL");
            sldr_Level.value = PlayerPrefs.GetInt("KEY_LEVEL");
            sldr_Level.gameObject.SetActive(false);
            animations = GetComponent<HomeUIAnimations>();
            // A duration of 0 hides BACK immediately. PlayClicked fades it back in and makes it
            // interactable.
            LeanTween.alpha(mainUIElements[(int)UIElements.BACK].transform as RectTransform, 0, 0);
            mainUIElements[(int)UIElements.BACK].GetComponent<Button>().interactable = false;
            txt_Level.gameObject.SetActive(false);
            sldr_Level.gameObject.SetActive(false);
            state = MenuState.HOME;
            // Restoring an earlier screen only happens when both the stored username and password
            // are non-empty. HOME and SETTINGS have no case, so they leave the plain home layout.
            if (!String.IsNullOrEmpty(PlayerPrefs.GetString("Username")) &&
                !String.IsNullOrEmpty(PlayerPrefs.GetString("Password")))
            {
                switch (menuStateToLoad)
                {

                    // This second toggle cancels the one at the top of Start. BackFromSaved
                    // toggles again when the panel closes.
                    case MenuState.SAVED:
                        ToggleInteractivity();
						pn_SavedLevels.ActionPush();
						state = MenuState.SAVED;
                        btn_savedLevels.interactable = true;
                        levelCanvas.enabled = true;
                        // Resetting here means a later reload of this scene opens home unless
                        // something sets the value again.
                        menuStateToLoad = MenuState.HOME;
                        break;
                    // Running tweens are cancelled before PlayClicked rebuilds the play layout.
                    // menuStateToLoad stays PLAY here, so each return from a level lands back on
                    // the play layout.
                    case MenuState.PLAY:
                        LeanTween.cancelAll();
                        PlayClicked();
                        break;
                    case MenuState.COMMUNITY:
                        ToggleInteractivity();
						pn_Community.ActionPush();
						state = MenuState.COMMUNITY;
                        btn_communityBack.interactable = true;
                        communityCanvas.enabled = true;
                        // The community list is loaded every time the panel is opened, both here
                        // and in RightClicked.
                        pn_Community.gameObject.GetComponent<CommunityLevelsBoard>().ActionLoadInitial();
						menuStateToLoad = MenuState.HOME;
						break;
                }
            }

            // This runs only when no scene has been loaded since start-up, so one app launch
            // counts once. NbStarts starts at -1, so the first launch stores 0, then 1, then 2,
            // then wraps back to 0. ResetEverything offers feedback when the value is 2.
            if (SceneLoader.Instance.LoadedScenesSinceStartUpCount == 0)
            {
                // Feedback function
                if (!PlayerPrefs.HasKey("NbStarts"))
                {
                    PlayerPrefs.SetInt("NbStarts", -1);
                }

                PlayerPrefs.SetInt("NbStarts", (PlayerPrefs.GetInt("NbStarts") + 1) % 3);
            }
        }

        private void Update()
        {
            // Escape is read on key release and acts as the back button for whichever screen state
            // names.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // Stops tweens mid-way so the back transition below does not fight half-finished
                // animations.
                if (LeanTween.isTweening())
                {
                    LeanTween.cancelAll();
                }

				switch (state)
				{
					// Quitting returns early, so menuStateToLoad and the click sound below are
					// skipped.
					case MenuState.HOME:
						Application.Quit();
						return;
					case MenuState.SAVED:
						pn_SavedLevels.ActionPop();
						BackFromSaved();
						break;
					case MenuState.PLAY:
						BackClicked();
						break;
					case MenuState.COMMUNITY:
						// If the first child of the community parent's third child is active,
						// CommunityLevelsSelect handles Back itself and the community panel stays
						// open. The hierarchy must keep that child order.
						if (pn_Community.transform.parent.GetChild(2).GetChild(0).gameObject.activeSelf)
						{
							pn_Community.transform.parent.GetComponentInChildren<CommunityLevelsSelect>().Back();
						}
						else
						{
							// Reverses RightClicked, which popped the home StackElement and pushed
							// the community one. The error pop-up is hidden so it is not still
							// showing the next time the panel opens.
							pn_Community.ActionPop();
							GetComponent<StackElement>().ActionPush();
							pn_Community.GetComponent<CommunityLevelsBoard>().tf_ErrorPopUp.gameObject.SetActive(false);
							BackFromCommunity();
							ResetButtonsToOne();
							ToggleInteractivity();
						}
						break;
                    case MenuState.SETTINGS:
                        // SettingsClosed runs first to restore state, scale and buttons, then the
                        // panel is popped and ControllerOptions saves the chosen settings.
                        SettingsClosed();
                        pn_Settings.ActionPop();
                        pn_Settings.GetComponent<ControllerOptions>().Save();
                        break;
				}
				// Every Escape that does not quit resets this, so a later reload opens plain home.
				menuStateToLoad = MenuState.HOME;
                FindObjectOfType<AudioManager>().PlayOneShotButton();
            }
        }
		#endregion

		#region MainMenu
		/// <summary>
		/// Shrinks CENTRE to 0.3 and fades it out, then slides LEFT and RIGHT to either side of the
		/// screen centre at one eighth of the width. For a width of 1080 they land at x 405 and
		/// 675. Both use leftStartingPos.y, so they share one row.
		/// </summary>
		public void PlayClicked()
        {
			// Fade in all game related buttons
            LeanTween.alpha(mainUIElements[(int)UIElements.BACK].transform as RectTransform, 1, 0.35f);
            LeanTween.scale(mainUIElements[(int)UIElements.CENTRE], Vector3.one * .3f, 0.35f).setEase(LeanTweenType.easeOutSine);
            LeanTween.alpha(mainUIElements[(int)UIElements.CENTRE].transform as RectTransform, 0, .35f);
            LeanTween.move(mainUIElements[(int)UIElements.LEFT], new Vector2(Screen.width / 2 - Screen.width/8f, leftStartingPos.y), .35f).setEase(LeanTweenType.easeOutSine);
            LeanTween.move(mainUIElements[(int)UIElements.RIGHT], new Vector2(Screen.width / 2 + Screen.width / 8f, leftStartingPos.y), .35f).setEase(LeanTweenType.easeOutSine);
            // The right icon is hidden instantly. Its sprite is swapped back to the community one
            // in BackClicked.
            LeanTween.alpha(img_RightIcon.transform as RectTransform, 0, 0);

            animations.Fade(mainUIElements[(int)UIElements.PROFILE]);
            animations.Fade(mainUIElements[(int)UIElements.LOGOUT]);

            LeanTween.scale(mainUIElements[(int)UIElements.SETTINGS], Vector3.zero, .35f);
            LeanTween.alpha(mainUIElements[(int)UIElements.SETTINGS].transform as RectTransform, 0, 0.35f);

            mainUIElements[(int)UIElements.LEFT].GetComponentInChildren<Text>().text = "RANDOM";
            mainUIElements[(int)UIElements.RIGHT].GetComponentInChildren<Text>().text = "CONTINUE";

            img_LeftIcon.sprite = spr_Random;

            mainUIElements[(int)UIElements.BACK].GetComponent<Button>().interactable = true;
            // CENTRE's interactability is flipped here and flipped again in BackClicked, so the
            // two calls must alternate.
            ToggleInteractivityOfSingleButton(UIElements.CENTRE);

            state = MenuState.PLAY;
            sldr_Level.gameObject.SetActive(true);
            txt_Level.gameObject.SetActive(true);

            // MoveBackground multiplies the delta by 60, so the background drops 120 units.
            // BackClicked's +2 undoes this.
            MoveBackground(new Vector3(0, -2, 0));

            AnalyticsManager.LogScreenChange("Play", "Home");
        }
		#endregion

		#region Back
		/// <summary>
		/// Reverses PlayClicked. CENTRE's child 1 and its first child are restored to alphas 0.49
		/// and 1, the same values PopButtonsBackIn uses, so CENTRE needs that child layout.
		/// </summary>
		public void BackClicked()
        {
			// Fade back out all play related buttons
            LeanTween.move(mainUIElements[(int)UIElements.LEFT], leftStartingPos, .3f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.move(mainUIElements[(int)UIElements.RIGHT], rightStartingPos, .3f).setEase(LeanTweenType.easeOutQuad); ;
            LeanTween.scale(mainUIElements[(int)UIElements.CENTRE], Vector3.one, 0.35f).setEase(LeanTweenType.easeOutBack);
            LeanTween.alpha(mainUIElements[(int)UIElements.CENTRE].transform as RectTransform, 1, .35f);
            LeanTween.alpha(mainUIElements[(int)UIElements.CENTRE].transform.GetChild(1) as RectTransform, 0.49f, 0.35f);
            LeanTween.alpha(mainUIElements[(int)UIElements.CENTRE].transform.GetChild(1).GetChild(0) as RectTransform, 1, 0.35f);
            LeanTween.alpha(img_RightIcon.transform as RectTransform, 1, 0);
            LeanTween.alpha(mainUIElements[(int)UIElements.BACK].transform as RectTransform, 0, 0.35f);

            LeanTween.scale(mainUIElements[(int)UIElements.PROFILE], Vector3.one, 0.25f);
            LeanTween.alpha(mainUIElements[(int)UIElements.PROFILE].transform as RectTransform, 1, 0.25f);
            LeanTween.alpha(mainUIElements[(int)UIElements.LOGOUT].transform as RectTransform, 0.6f, 0.25f);
            LeanTween.alpha(mainUIElements[(int)UIElements.LOGOUT].transform.GetChild(0) as RectTransform, 1, 0.25f);

            LeanTween.scale(mainUIElements[(int) UIElements.SETTINGS], Vector3.one, 0.25f);
            LeanTween.alpha(mainUIElements[(int) UIElements.SETTINGS].transform as RectTransform, 1, 0.25f);

            mainUIElements[(int)UIElements.LEFT].GetComponentInChildren<Text>().text = "CREATE";
            mainUIElements[(int)UIElements.RIGHT].GetComponentInChildren<Text>().text = "COMMUNITY";

            img_LeftIcon.sprite = spr_Create;
            img_RightIcon.sprite = spr_Community;

            // BACK is disabled again because the home layout has nothing to go back to.
            mainUIElements[(int)UIElements.BACK].GetComponent<Button>().interactable = false;

            ToggleInteractivityOfSingleButton(UIElements.CENTRE);

            state = MenuState.HOME;

            sldr_Level.gameObject.SetActive(false);
            txt_Level.gameObject.SetActive(false);

            MoveBackground(new Vector3(0, 2, 0));

            AnalyticsManager.LogScreenChange("Menu", "Home");
        }

        #region Helper Methods
        /// <summary>
        /// Set starting UI element positions
        /// </summary>
        public void SetButtonPositions()
        {
            // World positions are read at call time. If the buttons are mid-tween, the recorded
            // start points are wherever the buttons are at that moment.
            leftStartingPos = mainUIElements[(int)UIElements.LEFT].transform.position;
            centreStartingPos = mainUIElements[(int)UIElements.CENTRE].transform.position;
            rightStartingPos = mainUIElements[(int)UIElements.RIGHT].transform.position;
            cameraSize = mainCamera.orthographicSize;
        }
		#endregion
		#endregion

		#region Left
		/// <summary>
		/// From HOME this zooms LEFT into the saved-levels panel. From PLAY it starts a random
		/// level.
		/// </summary>
		public void LeftClicked()
        {
            if (state == MenuState.HOME)
            {
                AnimateButtons(UIElements.LEFT);

				pn_SavedLevels.ActionPush();

                // The background moves +300 on x. BackFromSaved's -5 returns it.
                MoveBackground(new Vector3(5, 0, 0));

                state = MenuState.SAVED;
				btn_savedLevels.interactable = true;
				levelCanvas.enabled = true;

				AnalyticsManager.LogScreenChange("Create Level", "Home");
            }
            else if (state == MenuState.PLAY)
            {
                mainUIElements[(int)UIElements.CENTRE].SetActive(false);
                AnimateButtons(UIElements.LEFT);

                AnalyticsManager.LogScreenChange("Random Play", "Main_Scene");
                AnalyticsManager.LogEvent("USER_LEVEL_PLAY", 
                    new Dictionary<string, string> 
                    {
                        {"Level_Type", LevelHolder.LEVEL_TYPE.RANDOM.ToString()}
                    });
                // Makes Start reopen the play layout when the Home scene loads again after the
                // level.
                menuStateToLoad = MenuState.PLAY;

                // Any existing LevelHolder is destroyed so the new one below is the one
                // FindObjectOfType finds afterwards.
                LevelHolder levelHolder = FindObjectOfType<LevelHolder>();
                if (levelHolder != null)
                {
                    Destroy(levelHolder.gameObject);
                }

                levelHolder = Instantiate(new GameObject("LevelHolder")).AddComponent<LevelHolder>();
                levelHolder.LevelType = LevelHolder.LEVEL_TYPE.RANDOM;

                SceneLoader.Instance.LoadLevelAfterWait();
            }
        }
		#endregion

		#region Right
		/// <summary>
		/// From HOME this opens the community board. From PLAY it starts the campaign level chosen
		/// on the slider.
		/// </summary>
		public void RightClicked()
        {
            if (state == MenuState.HOME) // Goto Community
            {
                pn_Community.gameObject.SetActive(true);
                btn_communityBack.interactable = true;
                AnimateButtons(UIElements.RIGHT);

				// The home StackElement is popped before the community one is pushed. The Escape
				// path in Update pushes home back.
				GetComponent<StackElement>().ActionPop();
				pn_Community.ActionPush();

                communityCanvas.enabled = true;
				pn_Community.gameObject.GetComponent<CommunityLevelsBoard>().ActionLoadInitial();

				// The background moves -300 on x. BackFromCommunity's +5 returns it.
				MoveBackground(new Vector3(-5, 0, 0));

				state = MenuState.COMMUNITY;

				AnalyticsManager.LogScreenChange("Community Board", "Home");
            }
            else if (state == MenuState.PLAY)// Start campaign level
			{
                mainUIElements[(int)UIElements.CENTRE].SetActive(false);
                Destroy(img_RightIcon.gameObject);
                AnimateButtons(UIElements.RIGHT);

                AnalyticsManager.LogScreenChange("Predetermined Play", "Main_Scene");
                AnalyticsManager.LogEvent("USER_LEVEL_PLAY",
                    new Dictionary<string, string> 
                    {
                        {"Level_Type", LevelHolder.LEVEL_TYPE.CAMPAIGN.ToString()},
                        {"Campaign_Level_Index", ((int)(sldr_Level.value)).ToString()}
                    });
                menuStateToLoad = MenuState.PLAY;

				LevelHolder levelHolder = FindObjectOfType<LevelHolder>();
				if (levelHolder != null)
				{
					Destroy(levelHolder.gameObject);
				}

				levelHolder = Instantiate(new GameObject("LevelHolder")).AddComponent<LevelHolder>();
				// The slider value is truncated, so 3.0 becomes levelID 3, the same number logged
				// as Campaign_Level_Index above.
				levelHolder.levelID = (int)sldr_Level.value;
                levelHolder.LevelType = LevelHolder.LEVEL_TYPE.CAMPAIGN;

				SceneLoader.Instance.LoadLevelAfterWait();
			}
        }
		#endregion

		#region ResetButtons
		/// <summary>
		/// The pop-in animation runs as a coroutine on this component, so it stops if this object
		/// is disabled.
		/// </summary>
		public void ResetButtonsToOne()
        {
            StartCoroutine(PopButtonsBackIn());
        }

        /// <summary>
        /// Buttons are only popped back in when the menu is returning to plain home, not when
        /// menuStateToLoad reopens play or a panel.
        /// </summary>
        public void ResetEverything()
        {
            ToggleInteractivity();
            if (menuStateToLoad == MenuState.HOME)
            {
                ResetButtonsToOne();
            }
            SetButtonPositions();
            // Reset camera and background
            img_Blur.GetComponent<Image>().material.SetFloat("_Size", 2.2f);
            mainCamera.orthographicSize = cameraSize;
            mainCamera.transform.position = new Vector3(-5, 78, -10);
            MoveBackground(new Vector3(-3, 0, 0),0f);

            // The key named by Application.version is set to 1 by Rate and SendFeedback, which
            // stops the prompt for that app version. HideFeedBack leaves it at 0, so a dismissed
            // prompt can return on a later third launch.
            if (PlayerPrefs.GetInt("NbStarts") == 2 && PlayerPrefs.GetInt(Application.version, 0) == 0)
            {
                StartCoroutine(ShowFeedBack());
            }
        }

        /// <summary>
        /// Shows the feedback panel five seconds after ResetEverything starts it.
        /// </summary>
        IEnumerator ShowFeedBack()
        {
            yield return new WaitForSeconds(5);
            pn_Feedback.SetActive(true);
            AnalyticsManager.LogScreenChange("Feedback", "Home");
        }
        #endregion

        #region Collapse Panels and exit game

        #region Back from inside panel

        /// <summary>
        /// Reverses LeftClicked: re-enables the main buttons with a paired toggle, pops them back
        /// in, restores blur and camera, and moves the background -300 on x.
        /// </summary>
        public void BackFromSaved()
        {
            btn_savedLevels.interactable = false;
            ToggleInteractivity();
            ResetButtonsToOne();
            SetButtonPositions();
            // Reset camera and background
            img_Blur.GetComponent<Image>().material.SetFloat("_Size", 2.2f);
            levelCanvas.enabled = false;
            mainCamera.orthographicSize = cameraSize;
            MoveBackground(new Vector3(-5, 0, 0));
            state = MenuState.HOME;

			AnalyticsManager.LogScreenChange("Menu", "Home");
        }
        #endregion

        #region Generic methods to interact with button states

        /// <summary>
        /// Toggles all the buttons if they are interactable or not
        /// </summary>
        public void ToggleInteractivity()
        {
            bool interactive = mainUIElements[(int) UIElements.LEFT].GetComponent<Button>().interactable;
            interactive = !interactive;

			for (int i = 0; i < mainUIElements.Length; i++)
			{
				if (i == (int)UIElements.LOGOUT)
				{
					StartCoroutine(LogoutInteractivity(interactive));
					continue;
				}

				if (i == (int) UIElements.BACK) continue;
				Button btn = mainUIElements[i].GetComponent<Button>();
				if (btn != null)
				{
					btn.interactable = interactive;
				}
			}
        }

        private IEnumerator LogoutInteractivity(bool a_isInteractive)
        {
            // The delay lets the logout button finish fading before it can be clicked.
            yield return new WaitForSeconds(0.25f);//wait half of the animation out
            Button btn = mainUIElements[(int)UIElements.LOGOUT].GetComponent<Button>();
            if (btn != null)
            {
                btn.interactable = a_isInteractive;
            }
        }

        /// <summary>
        /// Toggles the interacbility of a single button
        /// </summary>
        public void ToggleInteractivityOfSingleButton(UIElements buttonToToggle)
        {
            // There is no null check, so the element must carry a Button.
            Button btn = mainUIElements[(int) buttonToToggle].GetComponent<Button>();
            btn.interactable = !btn.interactable;
        }
		#endregion

		#region Background
		/// <summary>
		/// Moves the background by the given delta
		/// </summary>
		public void MoveBackground(Vector3 delta, float time = .5f, LeanTweenType ease = LeanTweenType.easeOutBack)
		{
			// The delta is scaled by 60 and added to the first child's current local position, so
			// moves accumulate: (5,0,0) adds 300 on x and a later (-5,0,0) removes it. The target
			// is computed from the current position, so a move started during an earlier tween
			// builds on the mid-tween point.
			Vector3 offset = background.GetChild (0).localPosition + delta * 60;
            LeanTween.moveLocal(background.GetChild (0).gameObject, offset, time).setEase (ease);
        }

        public void ScaleBackground(Vector3 scale, float time = .5f, LeanTweenType ease = LeanTweenType.easeInOutSine)
        {
            // The scale given is absolute, not relative: 0.8 from SettingsClicked and 1 from
            // SettingsClosed.
            LeanTween.scale(background.GetChild(0).gameObject, scale, time).setEase(ease);
        }
		#endregion

		#region Back from community panel
		/// <summary>
		/// Reverses RightClicked's canvas, background and state changes. Update's Escape path
		/// handles the stack pop and button reset around this call.
		/// </summary>
		public void BackFromCommunity()
        {
            btn_communityBack.interactable = false;
            communityCanvas.enabled = false;
            MoveBackground(new Vector3(5, 0, 0));
            state = MenuState.HOME;

			AnalyticsManager.LogScreenChange("Menu", "Home");
		}
		#endregion

		#region Pop buttons back in and out
		/// <summary>
		/// After 0.25 s, restores settings, profile and logout, then pops LEFT, CENTRE and RIGHT in
		/// that order 0.08 s apart. Each of the three needs a child at index 1 with a child of its
		/// own.
		/// </summary>
		public IEnumerator PopButtonsBackIn()
		{
			yield return new WaitForSeconds(0.25f);
			LeanTween.scale(mainUIElements[(int)UIElements.SETTINGS], Vector3.one, 0.25f);
			LeanTween.alpha(mainUIElements[(int)UIElements.SETTINGS].transform as RectTransform, 1, 0.25f);
			LeanTween.scale(mainUIElements[(int)UIElements.PROFILE], Vector3.one, 0.25f);
			LeanTween.alpha(mainUIElements[(int)UIElements.PROFILE].transform as RectTransform, 1, 0.25f);
			LeanTween.alpha(mainUIElements[(int)UIElements.LOGOUT].transform as RectTransform, 0.6f, 0.25f);
			LeanTween.alpha(mainUIElements[(int)UIElements.LOGOUT].transform.GetChild(0) as RectTransform, 1, 0.25f);

            for (int i = 0; i < 3; i++)
            {
                LeanTween.scale(mainUIElements[i], Vector3.one, 0.25f).setEaseOutBack();
                LeanTween.alpha(mainUIElements[i].transform as RectTransform, 1, 0.08f);
                LeanTween.alpha(mainUIElements[i].transform.GetChild(1) as RectTransform, 0.49f, 0.08f);
                LeanTween.alpha(mainUIElements[i].transform.GetChild(1).GetChild(0) as RectTransform, 1, 0.08f);
                yield return new WaitForSeconds(0.08f);
            }
            yield return null;
		}
		#endregion

		#region Settings
		/// <summary>
		/// Multi-touch stays off while settings are open and is turned back on in SettingsClosed.
		/// The settings panel is pushed at the end of PopButtonsOut, not here.
		/// </summary>
		public void SettingsClicked()
        {
			Material mat = pn_Settings.gameObject.GetComponent<Image>().material;

            Input.multiTouchEnabled = false;

            state = MenuState.SETTINGS;

            ScaleBackground(Vector3.one * 0.8f, 0.5f, LeanTweenType.easeOutBack);
            StartCoroutine(PopButtonsOut());

			AnalyticsManager.LogScreenChange("Settings", "Home");
        }

		public void SettingsClosed()
		{
			Material mat = pn_Settings.gameObject.GetComponent<Image>().material;

			state = MenuState.HOME;
			ScaleBackground(Vector3.one, 0.5f, LeanTweenType.easeInOutSine);
			StartCoroutine(PopButtonsBackIn());

			AnalyticsManager.LogScreenChange("Menu", "Home");

            Input.multiTouchEnabled = true;
        }

		/// <summary>
		/// Shrinks settings, profile and logout over 0.5 s, then RIGHT, CENTRE and LEFT one after
		/// another about 0.167 s apart. The settings panel is pushed only after all three have
		/// started, roughly 0.5 s in.
		/// </summary>
		public IEnumerator PopButtonsOut()
		{
			float animationTime = 0.5f;

            LeanTween.scale(mainUIElements[(int)UIElements.SETTINGS], Vector3.zero, animationTime);
			LeanTween.alpha(mainUIElements[(int)UIElements.SETTINGS].transform as RectTransform, 0, animationTime);
            LeanTween.scale(mainUIElements[(int)UIElements.PROFILE], Vector3.zero, animationTime);
            LeanTween.alpha(mainUIElements[(int)UIElements.PROFILE].transform as RectTransform, 0, animationTime);
            LeanTween.alpha(mainUIElements[(int)UIElements.LOGOUT].transform as RectTransform, 0, animationTime);

            for (int i = 2; i > -1; i--)
            {
                LeanTween.scale(mainUIElements[i], Vector3.zero, animationTime).setEaseOutBack();
                LeanTween.alpha(mainUIElements[i].transform as RectTransform, 0, animationTime/3);
                yield return new WaitForSeconds(animationTime / 3);
            }

			pn_Settings.ActionPush();
            yield return null;
        }
		#endregion

		#region Feedback
		/// <summary>
		/// Opens the store page, closes the prompt and marks the current version as handled, so
		/// ResetEverything will not offer feedback again for this version.
		/// </summary>
		public void Rate()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
            pn_Feedback.SetActive(false);
            PlayerPrefs.SetInt(Application.version, 1);

            AnalyticsManager.LogScreenChange("Menu", "Home");
            AnalyticsManager.LogEvent("FEEDBACK_POP_UP_CLOSED", 
                new Dictionary<string, string> 
                {
                    {"Feedback_Choice", "Review"}
                });
        }

        /// <summary>
        /// Opens a prefilled mail draft and marks the current version as handled, like Rate.
        /// </summary>
        public void SendFeedback()
        {
            Mail();
            pn_Feedback.SetActive(false);
            PlayerPrefs.SetInt(Application.version, 1);

            AnalyticsManager.LogScreenChange("Menu", "Home");
            AnalyticsManager.LogEvent("FEEDBACK_POP_UP_CLOSED",
                new Dictionary<string, string>
                {
                    {"Feedback_Choice", "Feedback"}
                });
        }

        /// <summary>
        /// Only hides the prompt. The version key is left unset, so the prompt can show again.
        /// </summary>
        public void HideFeedBack()
        {
            pn_Feedback.SetActive(false);

            AnalyticsManager.LogEvent("FEEDBACK_POP_UP_CLOSED",
                new Dictionary<string, string>
                {
                    {"Feedback_Choice", "Dismiss"}
                });
        }
		#endregion

		#region Logout
		/// <summary>
		/// Clears the logged-in flag, user, access token and stored credentials, so the next Start
		/// will not restore a panel. Time.timeScale is set back to 1 before the scene reloads.
		/// </summary>
		public void Logout()
		{
			if (CurrentUserInfo.user != null)
			{
				CurrentUserInfo.user.b_loggedIn = false;
			}
			CurrentUserInfo.user = null;
			nl.SOLLETIX.FlippedOut.API.APIManager.Instance.accessToken = null;
			PlayerPrefs.SetString("Username", string.Empty);
			PlayerPrefs.SetString("Password", string.Empty);
			Time.timeScale = 1;

			StartCoroutine(LogoutAnimation());
		}

		/// <summary>
		/// NONE matches no index, so nothing zooms and every element except BACK fades. After 0.25
		/// s the Home scene is reloaded.
		/// </summary>
		IEnumerator LogoutAnimation()
		{
            AnimateButtons(UIElements.NONE);
            yield return new WaitForSeconds(0.25f);
			SceneLoader.Instance.LoadScene("Home");
            AnalyticsManager.LogScreenChange("Login", "Home");
            AnalyticsManager.LogEvent("USER_LOGOUT");
        }

        #endregion

        #region Animate Buttons

        /// <summary>
        /// Interactivity is flipped before animating so the buttons cannot be clicked again during
        /// the transition. The chosen element zooms, BACK is left alone, and every other element
        /// fades.
        /// </summary>
        private void AnimateButtons(UIElements zoomButton)
        {
            ToggleInteractivity();
            for (int i = 0; i < mainUIElements.Length; i++)
            {
                if (i == (int) zoomButton)
                {
                    animations.Zoom(mainUIElements[i]);
                    continue;
                }

                if (i == (int)UIElements.BACK)
                {
                    continue;
                }
                animations.Fade(mainUIElements[i]);
            }
        }
        #endregion
        #region Feedback
        /// <summary>
        /// Lists the OS, device model and app version, one per line, so feedback arrives with
        /// device details.
        /// </summary>
        private string GetMailBodyDefaults()
        {
            return
                "Android version: " + SystemInfo.operatingSystem + Environment.NewLine +
                "Device model: " + SystemInfo.deviceModel + Environment.NewLine +
                "App Version: " + Application.version + Environment.NewLine;
        }
        private void Mail()
        {
            string email = "feedback@flip-support.example";
            // EscapeURL encodes spaces as '+', which mail clients keep as a literal plus in mailto
            // links, so each '+' is replaced with %20. The body starts with two blank lines so the
            // user types above the device details.
            string subject = WWW.EscapeURL("Flip feedback").Replace("+", "%20");
            string body = WWW.EscapeURL(Environment.NewLine + Environment.NewLine + GetMailBodyDefaults()).Replace("+", "%20");
            Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", email, subject, body));
        }
        #endregion

        #endregion

        #endregion
    }
}
