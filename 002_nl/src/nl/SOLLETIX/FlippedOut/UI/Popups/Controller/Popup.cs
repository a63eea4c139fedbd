/*
 * Creates popup panels from prefabs under Resources and parents them to one shared popup canvas.
 * Each Show method spawns an instance through SpawnPopup, fills its texts and button callbacks
 * through the panel component, then hands it to AddToCanvas, which places it above any earlier
 * popups. The prefab references and the canvas sit in static fields, are loaded or instantiated on
 * first use and reused after that. CloseAllPopups finds every active PopupPanel in the scene and
 * destroys it, yes/no panels included, since PopupPanelYesNo derives from PopupPanel.
 */
using UnityEngine;
using nl.SOLLETIX.FlippedOut.UI.Popups.Objects;
using UnityEngine.Events;

namespace nl.SOLLETIX.FlippedOut.UI.Popups.Controller
{
    /// <summary>
    /// UI Popups contol-class<br />
    /// To use, Call one of the Show-Methods to instantiate a Menu: <br /><br />
    /// Example: Popup.ShowErrorPopup("Popup Title", "Popup text...");
    /// </summary>
    public static class Popup
    {
        /// <summary>
        /// These are paths for Resources.Load, so each prefab must sit at this path under a
        /// Resources folder.
        /// </summary>
        private const string ErrorPopupPath = "UI/ErrorPopup";
        private const string InfoPopupPath = "UI/InfoPopup";
        private const string YesNoPopupPath = "UI/YesNoPopup";
        private const string PopupCanvasPath = "UI/PopupCanvas";

        //Prefabs for components
        private static GameObject errorPopupPrefab, infoPopupPrefab, yesNoPopupPrefab;

        //The canvas that will contain the popups
        private static Canvas canvas;

        /// <summary>
        /// A word of advice:
        /// Don't set a canvas for Popup
        /// The first popup that is called will spawn a popup-canvas automagically
        /// If you use an arbitrary canvas, and this canvas is removed, all references to the popups will break
        /// The Automagically-spawned Popup-Canvas does not break.
        /// </summary>
        /// <param name="cv">The canvas that will display the Popup-Menus</param>
        public static void SetCanvas(Canvas cv)
        {
            // Only the reference is stored, so popups already shown keep their old parent. Passing
            // null makes the next popup spawn the canvas prefab.
            canvas = cv;
        }

        /// <summary>
        /// Removes all Popups.
        /// </summary>
        public static void CloseAllPopups()
        {
            // FindObjectsOfType returns only active objects, so inactive popups are left alone.
            // Destroy is deferred to the end of the frame, so the panels still exist right after
            // this call returns.
            PopupPanel[] popupPanels = GameObject.FindObjectsOfType<PopupPanel>();
            foreach(PopupPanel popupPanel in popupPanels)
                popupPanel.ClosePopup();
        }

        /// <summary>
        /// Shows an error-popup with a title and a text.
        /// </summary>
        /// <param name="title">The text that sows as the title</param>
        /// <param name="error">The text that displayed as the error text in the panel</param>
        /// <param name="buttonText">Optional text for the button below.</param>
        /// <param name="onBtn">UnityAction for optional button below. It will display no button when not set.</param>
        /// <returns>The gameObject of the panel that will be removed when the use presses the button.</returns>
        public static GameObject ShowErrorPopup(string title, string error, string buttonText = null, UnityAction onBtn = null)
        {
            // The prefab field is passed by ref, so the loaded prefab is written back to the
            // static cache and later calls skip Resources.Load.
            GameObject popup = SpawnPopup(ref errorPopupPrefab, ErrorPopupPath);
            // Content is set before parenting; the panel's own listener closes the popup after any
            // caller action has run.
            popup.GetComponent<PopupPanel>().SetPopup(title, error, buttonText, onBtn);
            AddToCanvas(popup);  
            return popup;
        }

        /// <summary>
        /// Shows an info-popup with a title and a text.
        /// </summary>
        /// <param name="title">The text that sows as the title</param>
        /// <param name="info">The text that displayed as the info text in the panel</param>
        /// <param name="buttonText">Optional text for the button below.</param>
        /// <param name="onBtn">UnityAction for optional button below. It will display no button when not set.</param>
        /// <returns>The gameObject of the panel that will be removed when the use presses the button.</returns>
        public static GameObject ShowInfoPopup(string title, string info, string buttonText = null, UnityAction onBtn = null)
        {
            GameObject popup = SpawnPopup(ref infoPopupPrefab, InfoPopupPath);
            popup.GetComponent<PopupPanel>().SetPopup(title, info, buttonText, onBtn);
            AddToCanvas(popup);  
            return popup;
        }

        /// <summary>
        /// Shows a yes/no binary popup with title, text
        /// </summary>
        /// <param name="title">The text that sows as the title</param>
        /// <param name="text">The text that displayed as the text in the panel</param>
        /// <param name="btnYesText">Optional text for the button Yes.</param>
        /// <param name="btnNoText">Optional text for the button No.</param>
        /// <param name="onYes">UnityAction for optional button Yes. It will display no button when not set.</param> 
        /// <param name="onNo">UnityAction for optional button No. It will display no button when not set.</param>
        /// <returns>The gameObject of the panel that will be removed when the use presses the buttons.</returns>
        public static GameObject ShowYesNoPopup(string title, string text, string btnYesText = null, string btnNoText = null, UnityAction onYes = null, UnityAction onNo = null)
        {
            GameObject popup = SpawnPopup(ref yesNoPopupPrefab, YesNoPopupPath);
            // The yes/no prefab must carry PopupPanelYesNo, not only PopupPanel, or GetComponent
            // returns null here.
            popup.GetComponent<PopupPanelYesNo>().SetPopup(title, text, btnYesText, btnNoText, onYes, onNo);
            AddToCanvas(popup);  
            return popup;
        }

        /// <summary>
        /// Spawns a Popup.
        /// </summary>
        /// <param name="prefab">A reference to the prefab. If not set, it will load it from file.</param>
        /// <param name="path">The path of the resource.</param>
        /// <returns>A panel with a Popup script</returns>
        private static GameObject SpawnPopup(ref GameObject prefab, string path)
        {
            // Unity's bool conversion treats both a never-assigned and a destroyed prefab as
            // false, so the load is retried in either case.
            if(!prefab)
                prefab = Resources.Load<GameObject>(path);
            // Each call returns a fresh instance; the cached prefab itself is never shown.
            return GameObject.Instantiate(prefab);
        }

        /// <summary>
        /// If there is no canvas, a new one will be spawned.
        /// Adds the Menu as a child of the Canvas, and sets
        /// it as the last sibling, so
        /// It will be on top of the Menu.
        /// </summary>
        /// <param name="panel"> The panel that need to be added as a child to the canvas</param>
        private static void AddToCanvas(GameObject panel)
        {
            // Unity's overloaded equality also counts a destroyed canvas as null, so a removed
            // canvas is replaced on the next popup.
            if(canvas == null)
                canvas = GameObject.Instantiate(Resources.Load<Canvas>(PopupCanvasPath));
    
            // Passing false keeps the panel's local RectTransform values instead of its world
            // position, so the prefab's layout applies relative to the canvas.
            panel.transform.SetParent(canvas.transform, false);  
            // The last sibling is drawn last, so the newest popup covers earlier ones on the same
            // canvas.
            panel.transform.SetAsLastSibling();
        }
    }
}
