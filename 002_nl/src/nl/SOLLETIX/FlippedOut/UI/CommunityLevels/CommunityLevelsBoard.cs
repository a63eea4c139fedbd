using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.PooledScrollRect;
using nl.SOLLETIX.UI;
using nl.SOLLETIX.Utils.Behaviours;
using System;
using System.Collections;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.UI.CommunityLevels
{
	/// <summary>
	/// The community panel: a paged list of uploaded levels, from which a level's overview
	/// (CommunityLevelsSelect) opens.
	/// </summary>
	public class CommunityLevelsBoard : MonoBehaviour
	{
		[SerializeField] private LevelList list;
		[SerializeField] private CommunityLevelsSelect levelsSelect;
		[Tooltip("The loading object")]
		[SerializeField] private GameObject loadingObject;
		[Tooltip("Order of the levels: 0 newest first, 1 most liked first, 2 most played first")]
		[SerializeField] private int levelSortType;
		[Tooltip("Shown when a page of levels could not be loaded")]
		public Transform tf_ErrorPopUp;

		private const float animationTime = 0.25f;

		/// <summary>
		/// The page that the next request asks for.
		/// </summary>
		private int levelPage = 1;
		/// <summary>
		/// Set once a page comes back empty, so the end of the list asks for no more.
		/// </summary>
		private bool noMoreLevels;
		/// <summary>
		/// Blocks a second request while one is pending, e.g. repeated end callbacks from the list.
		/// </summary>
		private bool inRequest;
		/// <summary>
		/// Counts the loads started by ActionLoadInitial; a reply to an earlier load is dropped.
		/// </summary>
		private int loadCount;

		private void Awake()
		{
			// The list calls back when its last rows show; the next page is added below them.
			list.AddListener(LoadNextPage);
		}

		/// <summary>
		/// Empties the list and loads the first page of levels.
		/// </summary>
		public void ActionLoadInitial()
		{
			loadCount++;
			levelPage = 1;
			noMoreLevels = false;
			inRequest = false;
			tf_ErrorPopUp.gameObject.SetActive(false);
			list.ClearElements();
			// Hides the rows of the levels just cleared.
			list.ScrollMoved(Vector2.zero);
			RequestLevels();
		}

		private void LoadNextPage()
		{
			if (noMoreLevels || inRequest) { return; }
			RequestLevels();
		}

		/// <summary>
		/// Requests page levelPage and adds its levels to the list; on failure the error pop-up
		/// shows. The loading object only shows for the first page, over the empty list.
		/// </summary>
		private void RequestLevels()
		{
			inRequest = true;
			int load = loadCount;
			bool firstPage = levelPage == 1;
			DisplayLoadingWheel(true, firstPage);

			SingletonBehaviour<APIManager>.Instance.RequestHeaders(levelPage, levelSortType, new string[0], response =>
			{
				if (load != loadCount) { return; }

				if (response.HasSucceeded)
				{
					foreach (LevelInfoData level in response.Data)
					{
						// Community rows show the creator; their play button opens the overview.
						list.AddElement(level, new object[]
						{
							LevelElementType.OTHER,
							new Action[] { () => ShowLevel(level) }
						});
					}
					if (response.Data.Length == 0)
					{
						noMoreLevels = true;
					}
					levelPage++;
					inRequest = false;
					DisplayLoadingWheel(false, firstPage);
				}
				else if (response.HasFailed)
				{
					inRequest = false;
					DisplayLoadingWheel(false, firstPage);
					tf_ErrorPopUp.gameObject.SetActive(true);
				}
			});
		}

		private void DisplayLoadingWheel(bool active, bool a_loadingWheel)
		{
			if (loadingObject != null && a_loadingWheel) { loadingObject.SetActive(active); }
		}

		private void ShowLevel(LevelInfoData level)
		{
			// Ignored while the board or the overview animates, so the overview cannot be opened
			// twice (the menu background's camera tweens all the while).
			if (LeanTween.isTweening(gameObject) || LeanTween.isTweening(levelsSelect.transform.GetChild(0).gameObject)) { return; }
			StartCoroutine(AnimateLevelOverviewIn(level));
		}

		/// <summary>
		/// The board shrinks away, then the overview is filled, pushed on the stack and grows in.
		/// </summary>
		private IEnumerator AnimateLevelOverviewIn(LevelInfoData level)
		{
			LeanTween.scale(gameObject, Vector3.zero, animationTime).setEase(LeanTweenType.easeInBack);
			yield return new WaitForSeconds(animationTime);

			GameObject overview = levelsSelect.transform.GetChild(0).gameObject;
			overview.SetActive(true);
			overview.transform.localScale = Vector3.zero;
			levelsSelect.GetComponent<StackElement>().ActionPush();
			levelsSelect.PopulateView(level);
			LeanTween.scale(overview, Vector3.one, animationTime).setEaseOutBack();
		}

		/// <summary>
		/// Closes the overview, which CommunityLevelsSelect.Back has already emptied and hidden:
		/// it leaves the stack and the board grows back.
		/// </summary>
		public IEnumerator AnimateLevelOverviewOut()
		{
			levelsSelect.GetComponent<StackElement>().ActionPop();
			LeanTween.scale(gameObject, Vector3.one, animationTime).setEaseOutBack();
			yield return new WaitForSeconds(animationTime);
		}

		/// <summary>
		/// The overview zooms out and fades, then the level scene loads; the caller has set up the
		/// LevelHolder with the downloaded level.
		/// </summary>
		public IEnumerator AnimateLevelStart()
		{
			GameObject overview = levelsSelect.transform.GetChild(0).gameObject;
			LeanTween.scale(overview, Vector3.one * 1.5f, animationTime);
			LeanTween.alpha(overview.transform as RectTransform, 0, animationTime);
			yield return new WaitForSeconds(animationTime);
			SingletonBehaviour<SceneLoader>.Instance.LoadLevelAfterWait();
		}
	}
}
