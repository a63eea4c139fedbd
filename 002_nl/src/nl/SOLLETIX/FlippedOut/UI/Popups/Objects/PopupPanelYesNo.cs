/*
 * Adds a No button to the single-button popup; each button runs its own action and then closes the
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.FlippedOut;
using UnityEngine.Events;

namespace nl.SOLLETIX.FlippedOut.UI.Popups.Objects
{
    internal class PopupPanelYesNo : PopupPanel
    {
        [SerializeField, Tooltip("Text for No-Button")]
        private Text txtButtonNo;
        [SerializeField, Tooltip("No-Button")]
        private Button btnNo;

        /// <summary>
        /// Sets the content of the popup
        /// </summary>
        /// <param name="title">Title of the Popup</param>
        /// <param name="text">Text in body of Popup</param>
        /// <param name="yes">Text for Yes-Button</param>
        /// <param name="no">Text for No-Button</param>
        /// <param name="onYes">Unity Action for Yes-Button</param>
        /// <param name="onNo">Unity Action for No-Button</param>
        internal void SetPopup(string title, string text, string yes = null, string no = null, UnityAction onYes = null, UnityAction onNo = null)
        {
            // This call resolves to the base PopupPanel.SetPopup because the fourth argument is a
            // UnityAction, so Yes uses the inherited button and label.
            SetPopup(title, text, yes, onYes);
            // Same rule as the base: empty No text keeps the prefab's label.
            if(!string.IsNullOrEmpty(no))
                txtButtonNo.text = no;
            if(onNo != null)
                btnNo.onClick.AddListener(onNo);
            btnNo.onClick.AddListener(() => { ClosePopup(); });
        }

    }
}
