using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.UI.Home;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.PooledScrollRect;
using nl.SOLLETIX.Utils.Behaviours;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.Managers;

namespace nl.SOLLETIX.FlippedOut.UI.LevelEditing
{
	/// <summary>
	/// Level saved tab script for level editor UI.
	/// </summary>
	public class LevelsSaved : MonoBehaviour, IDataShower
	{
		#region Fields

		[SerializeField]
		LevelElement levelElement;
		[SerializeField]
		Transform tf_Content;
		[SerializeField]
		Text txt_noLevels;
		[SerializeField]
		CustomScrollRect sr_scrollRect;
		[SerializeField]
		private LevelList list;

		public LevelEditorMain levelEditorMain;

		#endregion Fields

		#region Methods

		/// <summary>
		/// Deletes whole view.
		/// </summary>
		public void DeleteView()
		{
			// Hides the children rather than destroying them, so they stay under the content
			// transform.
			foreach (Transform item in tf_Content)
				item.gameObject.SetActive(false);
		}

		/// <summary>
		/// Populate saved levels tab
		/// </summary>
		/// <param name="data">UIData to populate from.</param>
		/// <param name="args">Additional arguments.</param>
		public void PopulateView(UIData data, object[] args)
		{
			// args[0] must be a dictionary from level to date; data is not read.
			Dictionary<LevelData, DateTime> levels = (Dictionary<LevelData, DateTime>)args[0];

			foreach (KeyValuePair<LevelData, DateTime> entry in levels)
			{
				// Null entries and names starting with a dot are left out of the list.
				if (entry.Key == null || entry.Key.LevelName.StartsWith(".", StringComparison.CurrentCulture))
					continue;

				LevelInfoData levelInfo = new LevelInfoData()
				{
					ID = entry.Key.ID.ToString(),
					Name = entry.Key.LevelName,
					CreatedBy = CurrentUserInfo.localUserName,
					CompletionRate = 0f,
					Likes = 0,
					PlayCount = 0,
					UploadDate = entry.Value
				};

				// The three actions are handed over in this order. Only the first also sets the
				// home menu state to SAVED, and neither selection passes play: a saved row's Play
				// button starts the level itself after the first action (LevelElement).
				list.AddElement(levelInfo, new object[] { LevelElementType.SAVED,
					new Action[]
					{
						new Action(() =>
						{
							HomeUI.menuStateToLoad = HomeUI.MenuState.SAVED;
							SetLevelValues(entry.Key);
						}),
						new Action(() =>
						{
							SetLevelValues(entry.Key);
						}),
						new Action(() =>
						{
							AnalyticsManager.LogScreenChange("Delete Level", "Home");
							Popup.ShowYesNoPopup("Delete level", "Are you sure you want to delete '" + entry.Key.LevelName + "'?", "Yes", "No",
								() =>
								{
									// Removes the file, then the PlayerPrefs keys for the name and
									// the session, then rebuilds the list. The ID must parse as an
									// int.
									SingletonBehaviour<LevelLoader>.Instance.DeleteLevelFile(entry.Key);
									PlayerPrefs.DeleteKey(levelInfo.Name);
									PlayerPrefs.DeleteKey(Consts.GetSessionKey(int.Parse(levelInfo.ID)));
									RefreshLevels();
									AnalyticsManager.LogScreenChange("Create Level", "Home");
									AnalyticsManager.LogEvent("USER_LEVEL_DELETE");
								}, null);
						})
					} });
			}
		}

		private void SetLevelValues(LevelData levelData, bool play = false)
		{
			LevelEditor.CurrentLevel = levelData;

			if (play)
				LevelEditor.PlayLevel(levelData);
		}

		/// <summary>
		/// Refresh saved levels to show.
		/// </summary>
		public void RefreshLevels()
		{
			DeleteView();

			list.ClearElements();
			var levels = SingletonBehaviour<LevelLoader>.Instance.GetAllSavedLevels();

			PopulateView(null, new object[] { levels });

			// Counts the rows PopulateView listed, so null and dot-named entries are not counted.
			txt_noLevels.gameObject.SetActive(list.ElementCount == 0);
		}

		#endregion Methods
	}
}
