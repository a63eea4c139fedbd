/*
 * Fills a popup prefab's title, body and single button, and destroys the popup's GameObject when
 * that button is pressed. Popup spawns it and calls SetPopup once, and PopupPanelYesNo reuses
 * SetPopup for its Yes button.
 */
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.FlippedOut;
using UnityEngine.Events;

namespace nl.SOLLETIX.FlippedOut.UI.Popups.Objects
{
    /// <summary>
    /// Instantiated by an UI Popup-Controller
    /// </summary>
    internal class PopupPanel : MonoBehaviour
    {
        [SerializeField, Tooltip("Text for Popup-Title")]
        protected Text txtTitle;
        [SerializeField, Tooltip("Text for Popup")]
        protected Text txtPopup;
        [SerializeField, Tooltip("Text on Button")]
        protected Text txtButton;
        [SerializeField, Tooltip("TButton on Popup")]
        protected Button btn;

        /// <summary>
        /// Closes an opened popup
        /// </summary>
        public void ClosePopup()
        {
            // This destroys the whole popup object, not only this component, and the removal takes
            // effect at the end of the frame.
            Destroy(gameObject);
        }

        /// <summary>
        /// Sets the content of the popup
        /// </summary>
        /// <param name="title">Title of the Popup</param>
        /// <param name="text">Text in body of Popup</param>
        /// <param name="btnText">Text for button of the popup</param>
        /// <param name="onBtn">UnityAction for button</param>
        internal void SetPopup(string title, string text, string btnText = null, UnityAction onBtn = null)
        {
            txtTitle.text = title;
            txtPopup.text = text;
            // Null or empty text leaves the prefab's own button label in place.
            if(!string.IsNullOrEmpty(btnText))
                txtButton.text = btnText;
            if(onBtn != null)
                btn.onClick.AddListener(onBtn);
            // This listener is added after the caller's action, so that action runs first. The
            // button closes the popup even when onBtn is null. Calling SetPopup again adds more
            // listeners instead of replacing them.
            btn.onClick.AddListener(() => { ClosePopup(); });
        }
    }
}
