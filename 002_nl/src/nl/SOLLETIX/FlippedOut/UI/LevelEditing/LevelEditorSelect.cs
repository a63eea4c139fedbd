using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.FlippedOut.LevelEditing;

namespace nl.SOLLETIX.FlippedOut.UI.LevelEditing
{
    /// <summary>
    /// LevelEditorSelect component, a level in the LevelEditorMain component.
    /// Mainly contains a saved level that can be selected and deleted.
    /// </summary>
    public class LevelEditorSelect : MonoBehaviour, IDataShower
    {
        #region Variables
        /// <summary>
        /// InputField
        /// The level name input field.
        /// </summary>
        [SerializeField]
        private InputField if_Name = default;

        /// <summary>
        /// LevelData
        /// The level data of the current level data object.
        /// </summary>
        private LevelData level;
        #endregion

        #region Methods
        #region Public Methods

        /// <summary>
        /// Method in charge of deleting the file of this level.
        /// </summary>
        public void DeleteCurrentLevel()
        {
            // Deletes the file of the level last given to PopulateView; before that call level is
            // null.
            SingletonBehaviour<LevelLoader>.Instance.DeleteLevelFile(level);
        }

        /// <summary>
        /// Method in charge of populating in all data in the LevelEditorSelect component.
        /// </summary>
        /// <param name="data">The input data</param>
        public void PopulateView(UIData data, object[] args)
        {
            // args must hold the LevelData in its first element; any other type throws on the
            // cast.
            level = (LevelData)args[0];
            if_Name.text = level.LevelName;
        }
        #endregion
        #endregion
    }
}
