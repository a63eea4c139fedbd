/*
 * Runs the in-level interface: the on-screen movement buttons, the pause panel, the finish panels
 * with their highscore list and like and dislike buttons, and the upload flow for user-made
 * levels. Start places the touch buttons from the saved ControllerOptions positions and hooks the
 * highscore scroll view to paged loading. ConnectPlayerController must then be given the player's
 * entity manager before ActionContinue can clear its input. Pausing and finishing freeze the game
 * by setting Time.timeScale to 0, and ActionContinue, ActionReset and ActionBack set it back to 1.
 * Highscore paging keeps state between calls in highscorePageNumber, lastRank, noMoreHighscores
 * and currentHighscores, which ActionReset clears. Most actions also report screen changes and
 * events to AnalyticsManager, branching on the kind of level and the active scene name.
 */
using System.Collections;
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.Utils.Enums;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using nl.SOLLETIX.FlippedOut.UI.LevelEditing;
using System;
using AnalyticsManager = nl.SOLLETIX.Managers.AnalyticsManager;

namespace nl.SOLLETIX.FlippedOut.UI
{
	public class GameUIController : SingletonBehaviour<GameUIController>
	{

		[SerializeField]
		private bool IsUsingSwapControls = true;
		
		[Header("MovementControls")]
		[SerializeField]
		private EventTrigger btn_MoveRight;
		[SerializeField]
		private EventTrigger btn_MoveLeft;
		[SerializeField]
		private EventTrigger btn_Flip;
		[SerializeField]
		private EventTrigger btn_Jump;

		/// <summary>
		/// Handed out by GetPlayerMovement; this class does nothing else with it.
		/// </summary>
		[SerializeField]
		private Transform PlayerMovement;

		[Header("Pause Screen")]
		[SerializeField]
		private Transform pn_LevelPause;
		[SerializeField]
		private Text txt_PauseLevelName;

		[SerializeField]
		private Text txt_PauseLevelBy;

		[SerializeField]
		private Text txt_CurrentTime;

		[Header("Finish Screen")]
		[SerializeField]
		private Transform pn_LevelFinish;
		[SerializeField] 
		private Transform pn_LevelFinishCommunity;
		[SerializeField]
		private Button nextButton;
		[SerializeField]
		private Button btn_Upload;

		[SerializeField]
		private Text txt_FinishLevelName;

		[SerializeField]
		private Text txt_FinishLevelBy;

		[SerializeField]
		private Text txt_FinishLevelNameCommunity;

		[SerializeField]
		private Text txt_FinishTime;

		[SerializeField]
		private Text txt_FinishTimeCommunity;

		[SerializeField]
		private Transform[] disableAfterFinish;

		/// <summary>
		/// Panels that FadeOutUI fades out and ActionReset restores. ActionReset reads child 0 of
		/// each panel, and treats a child 1 as optional.
		/// </summary>
		[SerializeField]
		private RectTransform[] fadeOnFinish;

		[SerializeField]
		private CustomScrollRect sr_scrollRect;
		
		[SerializeField]
		private HighscoreElement highscoreElement;
		
		[SerializeField]
		private Transform tf_HighscoreElementContent;

		[SerializeField]
		private Button btn_Like;

		[SerializeField]
		private Button btn_Dislike;

		[Tooltip("The loading object")]
		[SerializeField]
		private GameObject loadingObject;

		[SerializeField] 
		private Transform pn_UploadConfirmation;

		[SerializeField]
		private Transform pn_GoBack;
		
		[SerializeField]
		private Transform pn_Failed;

		[SerializeField]
		private Transform pn_Confirm;

		[SerializeField]
		private Text txt_UploadConfirmationName;

		[SerializeField]
		private Text txt_UploadedConfirmedHeader;
		
		[SerializeField]
		private Text txt_UploadFailedText;

		[SerializeField]
		private Text txt_isPublishedText;

		/// <summary>
		/// Looked up by object name in Start, so it stays null in scenes that have no object with
		/// that name; ConnectPlayerController checks for that.
		/// </summary>
		private Button btn_Pause;

		/// <summary>
		/// Page to request next. It starts at 1, PopulateHighScore increments it after each
		/// request, and ActionReset and ActionBack set it back to 1.
		/// </summary>
		private int highscorePageNumber = 1;
		/// <summary>
		/// Rank given to the first entry of the next page, so ranks continue across pages.
		/// </summary>
		private int lastRank = 1;
		/// <summary>
		/// Set when a page comes back empty after rows were already shown; this stops
		/// LoadMoreHighscores from asking for more pages.
		/// </summary>
		private bool noMoreHighscores;
		/// <summary>
		/// Rows created by PopulateHighScore; DeleteView destroys them and starts a new list.
		/// </summary>
		private List<HighscoreElement> currentHighscores = new List<HighscoreElement>();
		/// <summary>
		/// Only the first UpdateLevelLike call restyles the rating buttons. Nothing in this class
		/// sets the flag back to true.
		/// </summary>
		private bool canLikeOrDislike = true;
		private bool isWalkingLeft;
		private bool isWalkingRight;
		#region ButtonTexts

		/// <summary>
		/// These properties pass straight through to the Text components, so those serialized
		/// fields must be assigned before they are used.
		/// </summary>
		public string UploadConfirmationNameText 
		{
		  get { return txt_UploadConfirmationName.text; }
		  set { txt_UploadConfirmationName.text = value; }
		}

		public string UploadedConfirmedHeaderText 
		{
		  get { return txt_UploadedConfirmedHeader.text; }
		  set { txt_UploadedConfirmedHeader.text = value; }
		}

		public string UploadFailedTextText 
		{
		  get { return txt_UploadFailedText.text; }
		  set { txt_UploadFailedText.text = value; }
		}

		public string IsPublishedTextText 
		{
		  get { return txt_isPublishedText.text; }
		  set { txt_isPublishedText.text = value; }
		}
		#endregion

		private PlatformerEntityManager playerController;

		/// <summary>
		/// Set in Start for random levels and by SetLevelInfo for the other kinds. The ToUpper
		/// calls in ActionPause and OnFinish need it to be set before they run.
		/// </summary>
		[HideInInspector]
		public string levelName { get; private set; }
		   

		/// <summary>
		/// The index wraps around the generator's level count. For example, with a MaxLevel of 20,
		/// CurrentLevel 23 is shown as 3.
		/// </summary>
		public static int CurrentLevelIndex
		{
			get { return GameController.CurrentLevel % LevelGenerator.MaxLevel; }
		}

		/// <summary>
		/// PlaceButtons runs first so the controls are in place before play. The scroll listener is
		/// added only on screens that have the highscore list.
		/// </summary>
		private void Start ()
		{
			PlaceButtons();

			if(sr_scrollRect!=null)
				sr_scrollRect.onValueChanged.AddListener(LoadMoreHighscores);
			
			// GameObject.Find is called again inside the branch. The null check keeps scenes
			// without a pause button from failing here.
			if (GameObject.Find("btn_Pause") != null)
			{
				btn_Pause = GameObject.Find("btn_Pause").GetComponent<Button>();
			}

			// For a fresh random level name 
			if (GameController.IsRandomLevel)
			{
				levelName = RandomLevelName.GetRandomLevelName();
				txt_PauseLevelName.text = levelName;
				txt_FinishLevelName.text = levelName;
			}
		}

		/// <summary>
		/// Opens or closes the upload confirmation panel and logs the matching screen for the
		/// active scene. Both paths end by resetting the panel to its confirm step.
		/// </summary>
		public void UploadConfirmationActive(bool active)
		{
			if (active)
			{
				if (SceneManager.GetActiveScene().name == "Level_Editor")
				{
					AnalyticsManager.LogScreenChange("Upload Confirmation Edit", "Level_Editor");
				}
				else
				{
					AnalyticsManager.LogScreenChange("Upload Confirmation Play", "Main_Scene");
				}
				
				// This published event is logged when the confirmation panel opens, before any
				// upload has taken place, and it carries the editor session count.
				string eventName = "USER_LEVEL_PUBLISHED";
				Dictionary<string, string> levelStats = new Dictionary<string, string>();
				levelStats.Add("Session_Count", LevelEditorSession.SessionCount.ToString());
				AnalyticsManager.LogEvent(eventName, levelStats);

			}
			else
			{
				if (SceneManager.GetActiveScene().name == "Level_Editor")
				{
					AnalyticsManager.LogScreenChange("Editor edit Level End Screen", "Level_Editor");
				}
				else
					AnalyticsManager.LogScreenChange("Editor play Level End Screen", "Main_Scene");
			}

			pn_UploadConfirmation.gameObject.SetActive(active);
			// The reset also runs when closing, so the next time the panel opens it shows the
			// confirm step and not an earlier success or failure.
			UploadPanelReset();
		}
		
		/// <summary>
		/// Does nothing once the game-over panel is showing or the level is finished, so a pause
		/// cannot cover those screens.
		/// </summary>
		public void ActionPause()
		{
			if (SingletonBehaviour<GameController>.Instance.pn_GameOver.activeSelf || 
				SingletonBehaviour<GameController>.Instance.IsFinished)
				return;
				
			SingletonBehaviour<GameController>.Instance.Paused = true;
			
			txt_CurrentTime.text = SingletonBehaviour<GameController>.Instance.TimeMinutesSecondsMilliseconds;

			pn_LevelPause.gameObject.SetActive(true);

			// Each child of the AudioManager is expected to have an AudioSource. They are recorded
			// so that ActionContinue resumes exactly the sounds paused here.
			foreach (Transform child in SingletonBehaviour<AudioManager>.Instance.gameObject.transform)
			{
				child.gameObject.GetComponent<AudioSource>().Pause();
				disabledSounds.Add(child);
			}

			// A time scale of 0 stops everything driven by scaled time until a resume, reset or
			// back action sets it to 1.
			Time.timeScale = 0f;

			AnalyticsManager.LogScreenChange("Pause","Main_Scene");

			// Progression levels show their name and wrapped index, random levels keep the name
			// from Start and clear the by-line, and any other level shows its name in upper case.
			if (GameController.IsProgressionLevel)
			{
				txt_PauseLevelName.text = levelName;
				txt_PauseLevelBy.text = string.Format("- {0} -", CurrentLevelIndex);
			}
			else if(GameController.IsRandomLevel)
		    {
				txt_PauseLevelBy.text = string.Empty;
			}
			else
			{
				txt_PauseLevelName.text = levelName.ToUpper();
			}
		}

		/// <summary>
		/// Restarts the current level. It undoes the finish fade, optionally reports an unfinished
		/// play, hides every panel, unfreezes time, clears the timers and highscore paging, logs
		/// the play and reloads the level.
		/// </summary>
		public void ActionReset(bool a_IncreasePlayCount)
		{
			foreach (RectTransform rect in fadeOnFinish)
			{
				// The panel fades back to 100/256 (about 0.39) alpha without recursing into its
				// children, while child 0 goes to full alpha; both tweens last 0.005 seconds.
				LeanTween.alpha(rect, 100f/256, 0.005f).setRecursive(false);
				LeanTween.alpha(rect.transform.GetChild(0).gameObject.GetComponent<RectTransform>(), 1f, 0.005f);

				// FadeOutUI turned the second child off. Here it is made transparent again and
				// switched back on.
				if (rect.gameObject.transform.childCount >= 2)
				{
					LeanTween.alpha(rect.transform.GetChild(1).gameObject.GetComponent<RectTransform>(), 0f, 0f);
					rect.gameObject.transform.GetChild(1).gameObject.SetActive(true);
				}
			}

			// For a community level that is being restarted, the run counts as a play that was not
			// completed.
			if (a_IncreasePlayCount && CurrentUserInfo.currentLevelID != null)
			{
				UpdateLevelCompleted(false);
			}


			btn_Upload.gameObject.SetActive(false);

			pn_LevelFinish.gameObject.SetActive(false);
			if (pn_LevelFinishCommunity != null)
			{
				pn_LevelFinishCommunity.gameObject.SetActive(false);
			}

			pn_LevelPause.gameObject.SetActive(false);

			SingletonBehaviour<GameController>.Instance.Paused = false;

			Time.timeScale = 1f;

			// Paging goes back to page 1 and rank 1, and the old rows are destroyed, so the next
			// finish builds a new list.
			highscorePageNumber = 1;
			SingletonBehaviour<GameController>.Instance.Time = TimeSpan.Zero;
			SingletonBehaviour<GameController>.Instance.checkPointTime = TimeSpan.Zero;
			lastRank = 1;
			noMoreHighscores = false;
			DeleteView();
			AnalyticsManager.LogScreenChange("Game Play","Main_Scene");

			// Split into game (custom, random or progression) and editor (custom) 
			if (CurrentUserInfo.currentLevelID != null)
			{
				// The first matching branch wins. A community level ID takes priority over the
				// progression and random flags, and CUSTOM is logged only in Main_Scene when no
				// other branch matched.
				string eventName = "USER_LEVEL_PLAY";
				Dictionary<string, string> levelStats = new Dictionary<string, string>();
				levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.COMMUNITY.ToString());
				AnalyticsManager.LogEvent(eventName, levelStats);
			}
			else if(GameController.IsProgressionLevel)
			{
				string eventName = "USER_LEVEL_PLAY";
				Dictionary<string, string> levelStats = new Dictionary<string, string>();
				levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.CAMPAIGN.ToString());
				levelStats.Add("Campaign_Level_Index", GameController.CurrentLevel.ToString());
				AnalyticsManager.LogEvent(eventName, levelStats);
			}
			else if(GameController.IsRandomLevel)
			{
				string eventName = "USER_LEVEL_PLAY";
				Dictionary<string, string> levelStats = new Dictionary<string, string>();
				levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.RANDOM.ToString());
				AnalyticsManager.LogEvent(eventName, levelStats);
			}
			else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Main_Scene")
			{
				string eventName = "USER_LEVEL_PLAY";
				Dictionary<string, string> levelStats = new Dictionary<string, string>();
				levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.CUSTOM.ToString());
				AnalyticsManager.LogEvent(eventName, levelStats);
			}

			// Time is set to zero again after LoadLevel, so the new run starts from zero whatever
			// the load did to it.
			SingletonBehaviour<GameController>.Instance.LoadLevel(true);
			SingletonBehaviour<GameController>.Instance.Time = TimeSpan.Zero;
			disabledSounds = new List<Transform>();

		}

		/// <summary>
		/// AudioSources paused by ActionPause, waiting to be resumed by ActionContinue.
		/// </summary>
		private List<Transform> disabledSounds = new List<Transform>();

		/// <summary>
		/// Resumes from the pause panel. playerController must already be set by
		/// ConnectPlayerController, or clearing the input fails.
		/// </summary>
		public void ActionContinue()
		{
			pn_LevelPause.gameObject.SetActive(false);
			SingletonBehaviour<GameController>.Instance.Paused = false;
			foreach (Transform child in disabledSounds)
			{
				child.gameObject.GetComponent<AudioSource>().UnPause();
			}

			// Remove all player input (in case they where holding them) to prevent sticky input
			playerController.SetInput(Buttons.A, false);
			playerController.SetInput(Buttons.B, false);
			playerController.SetInput(Buttons.Left, false);
			playerController.SetInput(Buttons.Right, false);
			playerController.SetInput(Buttons.Up, false);
			playerController.SetInput(Buttons.Down, false);
			disabledSounds = new List<Transform>();
			Time.timeScale = 1f;

			AnalyticsManager.LogScreenChange("Game Play","Main_Scene");
		}

		/// <summary>
		/// Leaves the level. A test level returns to the editor through LevelTesting. Any other
		/// level can report an unfinished play and then loads the Home scene.
		/// </summary>
		public void ActionBack(bool a_IncreasePlayCount)
		{
			Time.timeScale = 1f;
			highscorePageNumber = 1;
			lastRank = 1;
			noMoreHighscores = false;

			// Check if back button was clicked while in the custom level 
			LevelEditorMain.fromEditorTestScene = SingletonBehaviour<GameController>.Instance.IsTestLevel;
			// FindObjectOfType can return null, and then only the analytics call runs.
			if (SingletonBehaviour<GameController>.Instance.IsTestLevel)
			{			
				LevelTesting testing = FindObjectOfType<LevelTesting>();
				AnalyticsManager.LogScreenChange("Editor Edit","Level_Editor");
				if (testing != null)
				{
					testing.Back();
				}
			}
			else
			{
				if (a_IncreasePlayCount && CurrentUserInfo.currentLevelID != null)
				{
					UpdateLevelCompleted(false);
				}
				
				AnalyticsManager.LogScreenChange("Menu", "Home");

				// The level ID is cleared so that the next level is not treated as a community
				// level by ActionReset or OnFinish.
				CurrentUserInfo.currentLevelID = null;
        		StartCoroutine(ELoadScene("Home"));
			}


			disabledSounds = new List<Transform>();
		}
		
		/// <summary>
		/// Hides each panel's second child and fades the panel to alpha 0 over 1 second.
		/// ActionReset reverses both steps.
		/// </summary>
		public void FadeOutUI()
		{
			foreach (RectTransform rect in fadeOnFinish)
			{
				if (rect.gameObject.transform.childCount >= 2)
				{
					rect.gameObject.transform.GetChild(1).gameObject.SetActive(false);
				}

				LeanTween.alpha(rect, 0f, 1f);
			}
		}

		/// <summary>
		/// Loads the stored data for GameController.CurrentLevel, uploads it, and switches the
		/// confirmation panel to its success or failure view. A response that has neither succeeded
		/// nor failed changes nothing.
		/// </summary>
		public void BtnPressedUploadCurrentLevel()
		{
			int currentLoadLevelID = GameController.CurrentLevel;
			SingletonBehaviour<LevelLoader>.Instance.LoadLevel(currentLoadLevelID, (result =>
			{
				SingletonBehaviour<APIManager>.Instance.UploadLevel(result.Data, response =>
				{
					if (response.HasSucceeded)
					{
						if (SceneManager.GetActiveScene().name == "Level_Editor")
						{
							AnalyticsManager.LogScreenChange("Upload Confirmed Edit", "Level_Editor");
						}
						else
						{
							AnalyticsManager.LogScreenChange("Upload Confirmed Play", "Main_Scene");
						}

						UploadedActive();
					}
					else if(response.HasFailed)
					{
						if (SceneManager.GetActiveScene().name == "Level_Editor")
						{
							AnalyticsManager.LogScreenChange("Upload Failed Edit", "Level_Editor");
						}
						else
						{
							AnalyticsManager.LogScreenChange("Upload Failed Play", "Main_Scene");
						}

						FailedUploadedActive();
					}

				});
			}));
		}

		/// <summary>
		/// Shows the finish screen that fits the level kind, fills in the time and names, reports
		/// completion, and freezes time last.
		/// </summary>
		public void OnFinish()
		{
			LevelEditorMain.fromEditorTestScene = SingletonBehaviour<GameController>.Instance.IsTestLevel;

			if (SingletonBehaviour<GameController>.Instance.IsTestLevel)
			{
				// Lets the editor know its test level has been beaten.
				LevelEditor.SetLevelCompleted();
			}
			
			// Check if game level from API is completed
			if (CurrentUserInfo.currentLevelID != null)
			{
				// Community levels use their own panel. The time push below loads the first
				// highscore page once the server accepts the time.
				pn_LevelFinishCommunity.gameObject.SetActive(true);

				if (txt_FinishTimeCommunity != null)
				{
					txt_FinishTimeCommunity.text = "completion time:  " + SingletonBehaviour<GameController>.Instance.TimeMinutesSecondsMilliseconds;
				}

				if (txt_FinishLevelNameCommunity != null)
				{
					txt_FinishLevelNameCommunity.text = levelName.ToUpper();
				}

				// UpdateLevelCompletedTime, not this method, starts PopulateHighScore, so the list
				// only fills after the time has been stored.
				UpdateLevelCompletedTime();
				UpdateLevelCompleted(true);

				AnalyticsManager.LogScreenChange("Community Level End Screen", "Main_Scene");

				string eventName = "USER_LEVEL_COMPLETED";
				Dictionary<string, string> levelStats = new Dictionary<string, string>();
				levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.COMMUNITY.ToString());
				AnalyticsManager.LogEvent(eventName, levelStats);
			}
			else
			{
				if (txt_FinishTime != null)
				{
					txt_FinishTime.text = SingletonBehaviour<GameController>.Instance.TimeMinutesSecondsMilliseconds;
				}
				
				pn_LevelFinish.gameObject.SetActive(true);

				if (GameController.IsProgressionLevel)
				{
					AnalyticsManager.LogScreenChange("Progression Level End Screen", "Main_Scene");
					txt_FinishLevelName.text = levelName;
					string eventName = "USER_LEVEL_COMPLETED";
					Dictionary<string, string> levelStats = new Dictionary<string, string>();
					levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.CAMPAIGN.ToString());
					levelStats.Add("Campaign_Level_Index", GameController.CurrentLevel.ToString());
					AnalyticsManager.LogEvent(eventName, levelStats);
				}
				else if(GameController.IsRandomLevel)
				{
					AnalyticsManager.LogScreenChange("Random Level End Screen", "Main_Scene");
					string eventName = "USER_LEVEL_COMPLETED";
					Dictionary<string, string> levelStats = new Dictionary<string, string>();
					levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.RANDOM.ToString());
					AnalyticsManager.LogEvent(eventName, levelStats);
				}
				else
				{
					// A custom level that is neither progression nor random gets its upload texts
					// filled in here, and the upload button takes the place of the next button.
					txt_UploadConfirmationName.text = levelName.ToUpper();
					txt_UploadedConfirmedHeader.text = levelName.ToUpper();
					if (txt_UploadFailedText != null)
					{
						txt_UploadFailedText.text = "We could not publish " + levelName + "\n Please check your connection or try again later";
					}

					if (txt_isPublishedText != null)
					{
						txt_isPublishedText.text = levelName + " is now available\nfor all players to play!";
					}

					nextButton.gameObject.SetActive(false);
					btn_Upload.gameObject.SetActive(true);

					txt_FinishLevelName.text = levelName.ToUpper();

					// In Level_Editor only the screen change is logged; the completion event is
					// sent only from Main_Scene.
					Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

					if (scene.name == "Level_Editor")
					{
						AnalyticsManager.LogScreenChange("Editor edit Level End Screen", "Level_Editor");
					}
					else if (scene.name == "Main_Scene")
					{
						AnalyticsManager.LogScreenChange("Editor play Level End Screen", "Main_Scene");
						string eventName = "USER_LEVEL_COMPLETED";
						Dictionary<string, string> levelStats = new Dictionary<string, string>();
						levelStats.Add("Level_Type", LevelHolder.LEVEL_TYPE.CUSTOM.ToString());
						AnalyticsManager.LogEvent(eventName, levelStats);
					}
				}

			}

			Time.timeScale = 0f;
		}

		public void UpdateLevelName(string name)
		{
			txt_FinishLevelName.text = name.ToUpper();
		}

		/// <summary>
		/// Sends the finish time in milliseconds. A true result loads the first highscore page, a
		/// false result shows an error popup, and other loading states are ignored.
		/// </summary>
		private void UpdateLevelCompletedTime()
		{
			SingletonBehaviour<APIManager>.Instance.PushLevelCompletionTime(SingletonBehaviour<GameController>.Instance.TimeMilliseconds, response =>
			{
				if (response.LoadingState.Equals(LoadingState.COMPLETED))
				{
					if (response.Data)
						PopulateHighScore();
					else
						Popup.ShowErrorPopup("Network-Error", "There was an error while updating the high score.", "Close");
				}
			});
		}

		/// <summary>
		/// Reports whether the run was completed. Only a completed response with a false result
		/// leads to an error popup.
		/// </summary>
		private void UpdateLevelCompleted(bool a_Completed)
		{
			SingletonBehaviour<APIManager>.Instance.PushLevelCompletion(a_Completed, response =>
			{
				if (response.LoadingState.Equals(LoadingState.COMPLETED))
				{
					if (!response.Data)
						Popup.ShowErrorPopup("Network-Error", "There was an error while updating the level.", "Close");
				}
			});
		}

		/// <summary>
		/// The request is sent on every call, and the rating is logged to analytics only after the
		/// server accepts it. The button restyle below happens only once.
		/// </summary>
		public void UpdateLevelLike(bool a_Liked)
		{
			SingletonBehaviour<APIManager>.Instance.PushLevelLike(a_Liked, response =>
			{
				if (response.LoadingState.Equals(LoadingState.COMPLETED))
				{
					if (response.Data)
					{
						Dictionary<string, string> likeDict = new Dictionary<string, string>();
						if (a_Liked)
						{
							likeDict.Add("Rating", "Liked");
						}
						else
						{
							likeDict.Add("Rating", "Disliked");
						}

						AnalyticsManager.LogEvent("USER_RATED_LEVEL", likeDict);
					}
					else
						Popup.ShowErrorPopup("Network-Error", "There was an error while leaving a reaction.", "Close");
				}
			});
			
			// Both buttons are locked. The chosen one is tinted green or red, and the other is
			// dimmed to white at half alpha.
			if (canLikeOrDislike)
			{
				btn_Like.interactable = false;
				btn_Dislike.interactable = false;

				Color color = Color.white;
				color.a = 0.5f;

				if (a_Liked)
				{
					btn_Like.transform.GetChild(0).GetComponent<Image>().color = Color.green;
					var dislike = btn_Dislike.transform.GetChild(0).GetComponent<Image>();
					dislike.color = color;
				}
				else
				{
					btn_Dislike.transform.GetChild(0).GetComponent<Image>().color = Color.red;
					var like = btn_Like.transform.GetChild(0).GetComponent<Image>();
					like.color = color;
				}

				canLikeOrDislike = false;
			}
		}

		/// <summary>
		/// Destroys every highscore row and replaces the list, so paging can start again from
		/// empty.
		/// </summary>
		public void DeleteView()
		{
			foreach (HighscoreElement element in currentHighscores)
			{
				Destroy(element.gameObject);
			}
			currentHighscores = new List<HighscoreElement>();
			
		}

		/// <summary>
		/// Binds the touch buttons to the given controller. Calling it again does not stack the
		/// trigger listeners, because they are cleared first.
		/// </summary>
		public void ConnectPlayerController(PlatformerEntityManager controller)
		{
			playerController = controller;

			// Make sure all listeners are cleared so they don't stack
			ClearTriggerListeners();

			// Pointer enter and exit are used in place of down and up, so sliding a finger onto or
			// off a button presses or releases it. Nothing is sent while paused.
			btn_MoveRight.AddListener(EventTriggerType.PointerEnter, eventData =>
			{
				if (!SingletonBehaviour<GameController>.Instance.Paused)
				controller.SetInput(Buttons.Right, true);
			});
			btn_MoveRight.AddListener(EventTriggerType.PointerExit, eventData =>
			{
				if (!SingletonBehaviour<GameController>.Instance.Paused)
				controller.SetInput(Buttons.Right, false);
			});
			btn_MoveLeft.AddListener(EventTriggerType.PointerEnter, eventData =>
			{
				if (!SingletonBehaviour<GameController>.Instance.Paused)
				controller.SetInput(Buttons.Left, true);
				});
			
			btn_MoveLeft.AddListener(EventTriggerType.PointerExit, eventData =>
			{
				if (!SingletonBehaviour<GameController>.Instance.Paused)
				controller.SetInput(Buttons.Left, false);
			});
			// With swapping off, jump always sends A. With swapping on, an upside-down player gets
			// B, so the jump and flip buttons exchange A and B when the player is inverted.
			btn_Jump.AddListener(EventTriggerType.PointerEnter, eventData =>
			{
				if (SingletonBehaviour<GameController>.Instance.Paused)
					return;

				if (!ControllerOptions.UseSwapButton)
				{
					controller.SetInput(Buttons.A, true);
					return;
				}

				if (!controller.IsUpsideDown)
				{
					controller.SetInput(Buttons.A, true);
				}
				else
				{
					controller.SetInput(Buttons.B, true);
				}
			});
			btn_Jump.AddListener(EventTriggerType.PointerExit, eventData =>
			{
				if (SingletonBehaviour<GameController>.Instance.Paused)
					return;

				if (!ControllerOptions.UseSwapButton)
				{
					controller.SetInput(Buttons.A, false);
					return;
				}
      
				// In swap mode, releasing jump clears both A and B, so a button pressed before a
				// flip is still released after the player turns over.
				controller.SetInput(Buttons.A, false);
				controller.SetInput(Buttons.B, false);
			});
			// This is the mirror of jump: B normally, and A when swapping is on and the player is
			// upside down.
			btn_Flip.AddListener(EventTriggerType.PointerEnter, eventData =>
			{
				if (SingletonBehaviour<GameController>.Instance.Paused)
					return;

				if (!ControllerOptions.UseSwapButton)
				{
					controller.SetInput(Buttons.B, true);
					return;
				}
      
				if (!controller.IsUpsideDown)
				{
					controller.SetInput(Buttons.B, true);
				}
				else
				{
					controller.SetInput(Buttons.A, true);
				}
			});
			btn_Flip.AddListener(EventTriggerType.PointerExit, eventData =>
			{
				if (SingletonBehaviour<GameController>.Instance.Paused)
					return;

				if (!ControllerOptions.UseSwapButton)
				{
					controller.SetInput(Buttons.B, false);
					return;
				}
      
				// This mirrors the jump release: A and B are both cleared, so no input stays held
				// across a flip.
				controller.SetInput(Buttons.A, false);
				controller.SetInput(Buttons.B, false);
			});
			// A pause click clears every input, so a held direction does not stay pressed behind
			// the pause panel.
			if (btn_Pause != null)
			{
				btn_Pause.onClick.AddListener(() =>
				{
					controller.SetInput(Buttons.A, false);
					controller.SetInput(Buttons.B, false);
					controller.SetInput(Buttons.Left, false);
					controller.SetInput(Buttons.Right, false);
					controller.SetInput(Buttons.Up, false);
					controller.SetInput(Buttons.Down, false);
				});
			}
		}

		/// <summary>
		/// Random levels return early and keep the name chosen in Start, clearing only the finish
		/// by-line. Other levels store the name and show either the wrapped index or the creator.
		/// </summary>
		public void SetLevelInfo(string level, string creator)
		{

			if (GameController.IsRandomLevel)
			{
				if (txt_FinishLevelBy != null)
				{
					txt_FinishLevelBy.text = string.Empty;
				}
				return;
			}

			levelName = level;
			if (GameController.IsProgressionLevel)
			{
				if (txt_PauseLevelBy != null)
				{
					txt_PauseLevelBy.text = string.Format("- {0} -", CurrentLevelIndex);
				}

				if (txt_FinishLevelBy != null)
				{ 
					txt_FinishLevelBy.text = string.Format("- {0} -", CurrentLevelIndex);
				}
			}
			else
			{
				if (txt_PauseLevelBy != null)
				{
					txt_PauseLevelBy.text = "by " + creator;
				}

				if (txt_FinishLevelBy != null)
				{ 
					txt_FinishLevelBy.text = "by " + creator;
				}
			}


			
			if (txt_PauseLevelName != null)
			{
				txt_PauseLevelName.text = level;
			}

			if (txt_FinishLevelName != null)
			{ 
				txt_FinishLevelName.text = level;
			}
		}

		
		#region Highscores

		public Transform GetPlayerMovement()
		{
			return PlayerMovement;
		}
		
		/// <summary>
		/// The wheel is toggled only when a_loadingWheel is true, so later pages load without
		/// showing it.
		/// </summary>
		private void DisplayLoadingWheel(bool active = false, bool a_loadingWheel = true)
		{
			if (loadingObject != null && a_loadingWheel) loadingObject.SetActive(active);
		}
		
		/// <summary>
		/// Requests the current page for the current level. The loading wheel is shown only when no
		/// rows exist yet. Each entry gets its rank from lastRank: a first page of 10 entries gets
		/// ranks 1 to 10, leaving lastRank at 11.
		/// </summary>
		private void PopulateHighScore()
		{
			bool loadingWheel = currentHighscores.Count == 0;
			DisplayLoadingWheel(true, loadingWheel);
			try
			{
				SingletonBehaviour<APIManager>.Instance.RequestHighscores(CurrentUserInfo.currentLevelID, highscorePageNumber, response =>
				{
					if (response.HasSucceeded)
					{

						// An empty page after existing rows marks the end. An empty first page
						// leaves the flag unset and hides the wheel through the normal path.
						if ( response.Data.Length == 0 && currentHighscores.Count != 0)
						{
							noMoreHighscores = true;
							return;
						}
						
						for (int i = 0; i < response.Data.Length; i++)
						{
							HighscoreElement highscoreObj = Instantiate(highscoreElement);
							response.Data[i].rank = i + lastRank;
							highscoreObj.PopulateView(response.Data[i]);
							highscoreObj.transform.SetParent(tf_HighscoreElementContent);
							currentHighscores.Add(highscoreObj);
						}

						lastRank += response.Data.Length;
							
						DisplayLoadingWheel(false, loadingWheel);
					}
					else if (response.HasFailed)
					{
						// Both failure paths hide loadingObject directly, without checking for
						// null the way DisplayLoadingWheel does.
						Debug.LogError("Error while loading HighScores");
						loadingObject.SetActive(false);
					}
				});
			}
			catch (Exception)
			{
				Debug.LogError("Error while loading HighScores");
				loadingObject.SetActive(false);
			}

			// The page number is increased as soon as the request is sent, not in the callback, so
			// another scroll event before the reply asks for the page after that.
			highscorePageNumber++;
		}

		/// <summary>
		/// Loads another page once the list is scrolled to the bottom (normalized position about
		/// 0). Rows must already exist, so the first page only arrives through
		/// UpdateLevelCompletedTime.
		/// </summary>
		private void LoadMoreHighscores(Vector2 a_value)
		{
			if (sr_scrollRect.verticalNormalizedPosition < 0.0000001f && currentHighscores.Count != 0 && !noMoreHighscores)
			{
				PopulateHighScore();
			}
		}

		#endregion


		/// <summary>
		/// Restores the default layout if none has been saved. The movement buttons are then
		/// shifted left and the jump and flip buttons right by half the width of the left button's
		/// parent.
		/// </summary>
		private void PlaceButtons()
		{
			if (!ControllerOptions.IsSavedSettings())
			{
				ControllerOptions.RestoreDefault();
			}
      
			// For example, a parent 200 units wide gives an offset of (100, 0), and the
			// Level_Editor branch halves that to (50, 0).
			Vector2 rightButtonOffset = Vector2.right * btn_MoveLeft.transform.parent.GetComponent<RectTransform>().rect.width / 2f;

			if (SceneManager.GetActiveScene().name == "Level_Editor")
			{
				rightButtonOffset = rightButtonOffset / 2f;
			}
			AttachAnchorToClosestCorner(btn_MoveLeft.transform.parent.gameObject.GetComponent<RectTransform>(), ControllerOptions.LeftButtonPos - rightButtonOffset);
			AttachAnchorToClosestCorner(btn_MoveRight.transform.parent.gameObject.GetComponent<RectTransform>(), ControllerOptions.RightButtonPos - rightButtonOffset);

			AttachAnchorToClosestCorner(btn_Jump.transform.parent.gameObject.GetComponent<RectTransform>(), ControllerOptions.JumpButtonPos + rightButtonOffset );
			AttachAnchorToClosestCorner(btn_Flip.transform.parent.gameObject.GetComponent<RectTransform>(), ControllerOptions.FlipButtonPos + rightButtonOffset );

		}

		/// <summary>
		/// Picks the anchor corner from the signs of the position, then places the button at that
		/// position. For example, (-300, 120) anchors to (0, 1), the top-left corner; a coordinate
		/// of exactly 0 counts as positive.
		/// </summary>
		private void AttachAnchorToClosestCorner(RectTransform rectTransform, Vector2 newPos)
		{
			Vector2 anchor = new Vector2(newPos.x < 0 ? 0 : 1, newPos.y < 0 ? 0 : 1);
			rectTransform.anchorMax = rectTransform.anchorMin = anchor;
			rectTransform.localPosition = newPos;
		}

		/// <summary>
		/// Removes every entry from each EventTrigger, including any set in the inspector, before
		/// new listeners are added.
		/// </summary>
		private void ClearTriggerListeners()
		{
			btn_MoveRight.triggers.Clear();
			btn_MoveLeft.triggers.Clear();
			btn_Flip.triggers.Clear();
			btn_Jump.triggers.Clear();
		}

		/// <summary>
		/// Waits two frames before asking SceneLoader for the scene.
		/// </summary>
		private IEnumerator ELoadScene(string sceneName)
        {
			yield return null;
			yield return null;
			SingletonBehaviour<SceneLoader>.Instance.LoadScene(sceneName);
		}

		private void UploadPanelReset()
		{
			// reset upload confirmation screen
			pn_Confirm.gameObject.SetActive(true);
			pn_GoBack.gameObject.SetActive(false);
			pn_Failed.gameObject.SetActive(false);
		}
		/// <summary>
		/// Exactly one of the three upload subpanels is left visible by each of these helpers.
		/// </summary>
		private void UploadedActive()
		{
			// Tells the player that the upload was successful
			pn_GoBack.gameObject.SetActive(true);
			pn_Confirm.gameObject.SetActive(false);
			pn_Failed.gameObject.SetActive(false);

		}

		private void FailedUploadedActive()
		{
			// Tells the player that the upload failed
			pn_Failed.gameObject.SetActive(true);
			pn_Confirm.gameObject.SetActive(false);
			pn_GoBack.gameObject.SetActive(false);
		}
	}
}
