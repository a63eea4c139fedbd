/*
 * Opens popups through the static Popup calls and presses their buttons by invoking onClick
 * directly. It then steps a frame so a destroyed popup reads as false. The test checks three
 * things: every popup sits under one cloned popup canvas in creation order, titles, texts and
 * captions are filled in, and each button runs its action once and closes its popup.
 * CloseAllPopups must remove every popup still open.
 */
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Home
{
    /// <summary>Popup: the error, info and yes/no popups on the popup canvas, their buttons' actions, CloseAllPopups.</summary>
    public class PopupTests : HomeTestBase
    {
        /// <summary>
        /// Invokes onClick without any pointer events. The step lets Destroy take effect before the
        /// caller checks the popup.
        /// </summary>
        static void Press(GameObject popup, string button)
        {
            popup.transform.Find(button).GetComponent<Button>().onClick.Invoke();
            Engine.Step();
        }

        static string Text(GameObject popup, string child) { return popup.transform.Find(child).GetComponent<Text>().text; }

        [Fact]
        public void PopupsShowTheirTextsRunTheirActionsAndClose()
        {
            LoadScene("Home");
            int retried = 0, yes = 0, no = 0;
            var error = Popup.ShowErrorPopup("Network Error", "Could not load.", "Retry", () => retried++);
            var info = Popup.ShowInfoPopup("Saved", "Your level was saved.");
            Engine.Step();
            Assert.Equal("PopupCanvas(Clone)", error.transform.parent.name);
            Assert.Same(error.transform.parent, info.transform.parent);
            // The info popup was created second, so it sits after the error popup under the same
            // canvas.
            Assert.Equal(1, info.transform.GetSiblingIndex());
            Assert.Equal("Network Error", Text(error, "txt_Title"));
            Assert.Equal("Could not load.", Text(error, "txt_Popup"));
            Assert.Equal("Retry", Text(error, "btn_Ok/Text"));

            Press(error, "btn_Ok");
            Assert.Equal(1, retried);
            Assert.False(error);
            Press(info, "btn_Ok");
            Assert.False(info);

            var ask = Popup.ShowYesNoPopup("Delete level", "Are you sure?", "Yes", "No", () => yes++, () => no++);
            Assert.Equal("No", Text(ask, "btn_No/Text"));
            Press(ask, "btn_No");
            // The tuple comparison checks both counters at once: No ran once and Yes not at all.
            Assert.Equal((0, 1), (yes, no));
            Assert.False(ask);
            ask = Popup.ShowYesNoPopup("Delete level", "Are you sure?", "Yes", "No", () => yes++, () => no++);
            // On a yes/no popup, the Yes action is wired to the btn_Ok child.
            Press(ask, "btn_Ok");
            Assert.Equal((1, 1), (yes, no));
            Assert.False(ask);

            var first = Popup.ShowErrorPopup("A", "a");
            var second = Popup.ShowYesNoPopup("B", "b");
            // CloseAllPopups needs a frame to pass before the closed popups compare false.
            Popup.CloseAllPopups();
            Engine.Step();
            Assert.False(first);
            Assert.False(second);
            Assert.Empty(Errors);
        }
    }
}
