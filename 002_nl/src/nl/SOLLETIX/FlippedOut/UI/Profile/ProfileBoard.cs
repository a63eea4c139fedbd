/*
 * Shows the current user's name and rebuilds the following list from the static CurrentUserInfo,
 * ignoring the UIData and args it receives.
 */
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.Utils;

namespace nl.SOLLETIX.FlippedOut.UI.Profile
{
    public class ProfileBoard : MonoBehaviour, IDataShower
    {
        [SerializeField] private Text txt_UserName;
        [SerializeField] private Transform followingContent;
        [SerializeField] private UserElement pn_UserElement;
        public void DeleteView()
        {
        }

        public void PopulateView(UIData data, object[] args = null)
        {
            // Reads static state that ProfileCreation.Login sets; CurrentUserInfo.user must be
            // non-null before this runs.
            txt_UserName.text = CurrentUserInfo.localUserName;

            foreach (Transform child in followingContent)
            {
                // Destroy is deferred, so the old children remain while the loop walks them, and
                // they are removed at frame end.
                Destroy(child.gameObject);
            }

            for (int i = 0; i < CurrentUserInfo.user.Following.Count; i++)
            {
                // One UserElement is created per entry in Following, so three followed users
                // produce three children.
                UserElement userElement = Instantiate(pn_UserElement);
                userElement.transform.SetParent(followingContent);
            }
        }

        public void PopulateViews(UIData[] data, object[] args = null)
        {
        }
    }
}
