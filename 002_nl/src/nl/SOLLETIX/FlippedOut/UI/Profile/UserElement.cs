/*
 * Empty IDataShower implementation; ProfileBoard creates one per followed user, and none of its
 * methods change anything on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.Utils;
using nl.SOLLETIX.FlippedOut.API;

namespace nl.SOLLETIX.FlippedOut.UI.Profile
{
    public class UserElement : MonoBehaviour, IDataShower
    {

        public void DeleteView()
        {
        }

        public void PopulateView(UIData data, object[] args = null)
        {
        }

        public void PopulateViews(UIData[] data, object[] args)
        {
        }
    }
}
