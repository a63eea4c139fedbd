/*
 * Shows one community level's details and its pages of high scores, and starts the level when Play
 * is pressed. PopulateView clears the view, fills the text fields and asks the APIManager for high
 * score page 1. Later pages are asked for when the high score list fires its listener. The
 * inRequest flag lets only one request run at a time, and the viewCount token drops replies that
 * arrive after the view was cleared. PlayLevel downloads the level data, places it in a new
 * LevelHolder, logs analytics and starts the board's start animation.
 */
using Newtonsoft.Json;
using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI.Home;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using nl.SOLLETIX.UI;
using nl.SOLLETIX.PooledScrollRect;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AnalyticsManager = nl.SOLLETIX.Managers.AnalyticsManager;

namespace nl.SOLLETIX.FlippedOut.UI.CommunityLevels
{
	[RequireComponent(typeof(StackElement))]
	public class CommunityLevelsSelect : MonoBehaviour, IDataShower
	{
		[SerializeField]
		private Text txt_Name, txt_PlayCount, txt_CompletionRate, txt_Likes, txt_beTheFirst;
		[SerializeField] private Transform tf_HighscoreElementContent;
		[SerializeField] private HighscoreElement highscoreElement;
		[SerializeField] private Button btn_play;
		[SerializeField] private Button btn_back;
		[SerializeField] private CustomScrollRect sr_scrollRect;
		[SerializeField] HighScoreList list;
		[SerializeField] CommunityLevelsBoard levelsBoard;
		[Tooltip("The loading object")]
		[SerializeField] GameObject loadingObject;
		/// <summary>
		/// Holds the next page to request. Start and DeleteView reset it to 1 whatever value the
		/// inspector set.
		/// </summary>
		[SerializeField] int highscorePageNumber;

		LevelInfoData currentLevel;
		/// <summary>
		/// Set when a page comes back empty while scores are already listed. PopulateHighScore then
		/// stops asking until DeleteView clears it.
		/// </summary>
		bool noMoreHighscores;
		/// <summary>
		/// True only between PopulateView and the next DeleteView.
		/// </summary>
		bool loadMoreHighScores;
		/// <summary>
		/// The rank given to the next score shown. It starts at 1 and is reset to 1 whenever page 1
		/// is requested.
		/// </summary>
		int lastRank;
		bool inRequest;
		/// <summary>
		/// Counts the views emptied by DeleteView; a high score reply to a request made before is
		/// dropped.
		/// </summary>
		int viewCount;

		void Start()
		{
			lastRank = 1;
			highscorePageNumber = 1;
			// The Play button is disabled at once so repeated taps send a single request. It is
			// enabled again only on the failure paths in PlayLevel.
			btn_play.onClick.AddListener(() =>
			{
				btn_play.interactable = false;
				PlayLevel(currentLevel.ID);
			});
			btn_back.onClick.AddListener(Back);
			// Each time the list fires this listener, it asks for the page in highscorePageNumber,
			// which a successful reply advances.
			list.AddListener(() => { PopulateHighScore(currentLevel.ID, highscorePageNumber); });
		}

		public void DeleteView()
		{
			// Cleared first so a reply still in flight for the previous level is ignored, and the
			// next level may ask at once.
			loadMoreHighScores = false;
			viewCount++;
			inRequest = false;
			highscorePageNumber = 1;
			if (txt_beTheFirst != null) txt_beTheFirst.text = string.Empty;
			if (txt_Name != null) txt_Name.text = string.Empty;
			if (txt_PlayCount != null) txt_PlayCount.text = string.Empty;
			if (txt_CompletionRate != null) txt_CompletionRate.text = string.Empty;
			if (txt_Likes != null) txt_Likes.text = string.Empty;
			noMoreHighscores = false;
			// Old score rows are hidden rather than destroyed.
			foreach (Transform hsElement in tf_HighscoreElementContent)
				hsElement.gameObject.SetActive(false);
			list.ClearElements();
		}

		public void Back()
		{
			// Ignores the back button while the board or the overview animates, so the exit
			// animation cannot be started twice.
			if (LeanTween.isTweening(levelsBoard.gameObject) || LeanTween.isTweening(transform.GetChild(0).gameObject)) { return; }
			DeleteView();
			transform.GetChild(0).gameObject.SetActive(false); // The inner object to activate or not
			StartCoroutine(levelsBoard.AnimateLevelOverviewOut());
		}

		/// <summary>
		/// Ranks carry on from the previous page and overwrite the rank in the data. With lastRank
		/// 1 and 10 rows, the rows get ranks 1 to 10 and lastRank becomes 11, so the next page
		/// starts at 11.
		/// </summary>
		void DisplayHighscores(HighscoreData[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				data[i].rank = i + lastRank;
				list.AddElement(data[i], new Action[0]);
			}
			lastRank += data.Length;
		}

		/// <summary>
		/// Populate the highscore of the level. This will request the highscore for the level using the page number provided
		/// </summary>
		/// <param name="levelID"> The level to request the highscore of</param>
		/// <param name="page">The highscore page </param>
		public void PopulateHighScore(string levelID, int page = 0)
		{
			if (noMoreHighscores || inRequest) { return; }

			inRequest = true;
			highscorePageNumber = page;
			// The loading wheel is shown and hidden here only when the list is empty, so only the
			// first load shows it.
			var listEmpty = list.ElementCount == 0;
			DisplayLoadingWheel(true, listEmpty);
			if (page == 1) { lastRank = 1; }
			int view = viewCount;

			SingletonBehaviour<APIManager>.Instance.RequestHighscores(levelID, page, response =>
			{
				// The view was cleared while waiting: the reply is dropped.
				if (view != viewCount) { return; }
				if (response.HasSucceeded)
				{
					// Asked while no level is shown: the reply is dropped and the next level may ask.
					if (!loadMoreHighScores)
					{
						inRequest = false;
						return;
					}
					DisplayHighscores(response.Data);
					DisplayLoadingWheel(false);
					// Rows present clear the message. An empty reply with no rows yet shows the
					// invitation and still allows more requests. An empty reply after earlier rows
					// marks the list as finished.
					if (response.Data.Length > 0)
					{
						txt_beTheFirst.text = string.Empty;
					}
					else if (list.ElementCount == 0 && response.Data.Length == 0)
					{
						txt_beTheFirst.text = "Be the first to play\n" + txt_Name.text + "!";
					}
					else if (response.Data.Length == 0)
					{
						noMoreHighscores = true;
					}
					// The page number advances after every successful reply, even an empty one.
					highscorePageNumber++;
					inRequest = false;
				}
				else if (response.HasFailed)
				{
					inRequest = false;
					DisplayLoadingWheel(false, listEmpty);
					// Closing the error popup calls Back, which clears the view and leaves it.
					Popup.ShowErrorPopup("Network Error", "Error loading highscores.\nPlease Check your connection.", "OK", () => { Back(); });
				}
			});
		}

		/// <summary>
		/// When a_loadingWheel is false nothing changes. With no arguments it hides the wheel.
		/// </summary>
		private void DisplayLoadingWheel(bool active = false, bool a_loadingWheel = true)
		{
			if (loadingObject != null && a_loadingWheel) { loadingObject.SetActive(active); }
		}

		/// <summary>
		/// Plays the level on a click event
		/// </summary>
		/// <param name="levelID"> The level to play</param>
		public void PlayLevel(string levelID)
		{
			DisplayLoadingWheel(true, true);
			// An exception thrown while the request is being sent is handled the same way as a
			// failed reply.
			try
			{
				SingletonBehaviour<APIManager>.Instance.RequestLevelData(levelID, response =>
				{
					if (response.HasSucceeded)
					{
										
						// currentLevel.ID is stored here rather than the levelID parameter. The
						// two match when the call comes from the Play button.
						CurrentUserInfo.currentLevelID = currentLevel.ID;
						HomeUI.menuStateToLoad = HomeUI.MenuState.COMMUNITY;
						// Any existing LevelHolder is destroyed, and a new one is created to carry
						// the downloaded level, marked as a community level.
						LevelHolder levelHolder = FindObjectOfType<LevelHolder>();
						if (levelHolder != null)
						{						
							Destroy(levelHolder.gameObject);
						}
						levelHolder = new GameObject("LevelHolder").AddComponent<LevelHolder>();
						levelHolder.Level = response.Data;
						levelHolder.LevelType = LevelHolder.LEVEL_TYPE.COMMUNITY;
						PCGBackground background = FindObjectOfType<PCGBackground>();
						if (background != null)
						{
							background.ActionDestroy();
						}
						DisplayLoadingWheel(false, true);
						#region  ANALYTICS
						AnalyticsManager.LogScreenChange("Community Play", "Main_Scene");
						AnalyticsManager.LogEvent("USER_LEVEL_PLAY", new Dictionary<string, string>() { { "Level_Type", LevelHolder.LEVEL_TYPE.COMMUNITY.ToString() } });
						#endregion
						StartCoroutine(levelsBoard.AnimateLevelStart());
					}
					else if (response.HasFailed)
					{
						DisplayLoadingWheel(false, true);
						btn_play.interactable = true;
						Debug.LogError("Error requesting level data for level: " + levelID);
						Popup.ShowErrorPopup("Network-Error", "There was an error while downloading the Level. A log has been sent for review", "Close", null);
					}
				});
			}
			catch (System.Exception)
			{
				DisplayLoadingWheel(false, true);
				btn_play.interactable = true;
				Debug.LogError("Error requesting level data for level: " + levelID);
				Popup.ShowErrorPopup("Network-Error", "There was an error while downloading the Level. A log has been sent for review", "Close", null);
			}
		}

		/// <summary>
		/// DeleteView runs first, which resets the page to 1 and clears loadMoreHighScores before
		/// it is set again. The cast throws if data is not a LevelInfoData. The completion rate is
		/// shown with no decimals, so 66.7 appears as "67%".
		/// </summary>
		public void PopulateView(UIData data, object[] args = null)
		{
			DeleteView();
			loadMoreHighScores = true;
			this.currentLevel = (LevelInfoData)data;
			if (txt_Name != null) { txt_Name.text = currentLevel.Name.ToUpper(); }
			if (txt_PlayCount != null) { txt_PlayCount.text = currentLevel.PlayCount.ToString(); }
			if (txt_CompletionRate != null) { txt_CompletionRate.text = currentLevel.CompletionRate.ToString("F0") + "%"; }
			if (txt_Likes != null) { txt_Likes.text = currentLevel.Likes.ToString();}
			PopulateHighScore(currentLevel.ID, highscorePageNumber);
		}

		public void PopulateViews(UIData[] data, object[] args = null)
		{
		}

		/// <summary>
		/// After the change to the following list, the home UI is refreshed. The view is then
		/// rebuilt, which clears it and requests page 1 again.
		/// </summary>
		public void ActionFollowProfile()
		{
			CurrentUserInfo.user.Following.Add(currentLevel.CreatedBy);
			FindObjectOfType<HomeUI>().PopulateView(null);
			PopulateView(currentLevel);
		}

		public void ActionUnFollowProfile()
		{
			CurrentUserInfo.user.Following.Remove(currentLevel.CreatedBy);
			FindObjectOfType<HomeUI>().PopulateView(null);
			PopulateView(currentLevel);
		}
	}
}
