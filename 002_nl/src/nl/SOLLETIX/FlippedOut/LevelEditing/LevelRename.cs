/*
 * Lets the player rename a level in the editor, prefilling the input field with GameUIController's
 * level name. CheckNameLength sets the NameInput state to 0 for names of two or more characters
 * and to 1 otherwise. Save passes the name to LevelEditorMain, builds GameUIController's upload
 * confirmation and failure texts from it, then logs the close screen.
 */
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.LevelEditing;
using nl.SOLLETIX.UI;
using nl.SOLLETIX.Utils.Behaviours;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.Managers;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
	/// <summary>
	/// Rename a level, before launching your created level.
	/// </summary>
	[RequireComponent(typeof(InputValidator))]
	public class LevelRename : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		private InputField newLevelName;
		private NameInput nameInput;
		private LevelEditorMain levelEditorMain;

		#endregion Fields

		#region Methods

		private void Start()
		{
			nameInput = GetComponent<NameInput>();

			// If the singleton does not exist yet, the coroutine checks every frame until it does,
			// and only then fills the field.
			if (GameUIController.Instance == null)
				StartCoroutine(LoadGameUIController());
			else
				newLevelName.text = GameUIController.Instance.levelName;
		}

		private IEnumerator LoadGameUIController()
		{
			yield return new WaitUntil(() => GameUIController.Instance != null);
			newLevelName.text = GameUIController.Instance.levelName;
		}

		public void CheckNameLength()
		{
			// The component is fetched here as well, so this works even if it runs before Start.
			if (nameInput == null)
				nameInput = GetComponent<NameInput>();

			// For example, "A" gives state 1 and "AB" gives state 0.
			nameInput.State = IsLevelNameValid(newLevelName.text) ? 0 : 1;
		}

		public bool IsLevelNameValid(string levelName)
		{
			// Whitespace counts toward the length, and a null string throws.
			return levelName.Length >= 2;
		}

		public void Save()
		{
			if (levelEditorMain == null)
				levelEditorMain = FindObjectOfType<LevelEditorMain>();
			levelEditorMain.RenameLevel(newLevelName.text);
			GameUIController.Instance.UploadConfirmationNameText = newLevelName.text.ToUpper();
			GameUIController.Instance.UploadedConfirmedHeaderText = newLevelName.text + " is now available\nfor all players to play!";
			// The second assignment replaces the first, so the header keeps the upper-case name.
			GameUIController.Instance.UploadedConfirmedHeaderText = newLevelName.text.ToUpper();
			GameUIController.Instance.IsPublishedTextText = newLevelName.text + " is now available\nfor all players to play!";
			GameUIController.Instance.UploadFailedTextText = "We could not publish " + newLevelName.text + "\nPlease check your connection or try again later";
			Close();
		}

		public void Open()
		{
			AnalyticsManager.LogScreenChange("Editor Rename Play", "Level_Editor");
		}

		public void Close()
		{
			AnalyticsManager.LogScreenChange("Editor edit Level End Screen", "Level_Editor");
		}

		#endregion Methods
	}
}
