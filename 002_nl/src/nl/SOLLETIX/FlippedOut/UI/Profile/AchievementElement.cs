/*
 * Implements IDataShower with empty methods, so populating or deleting this element's view leaves
 * its UI unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.Utils;

namespace nl.SOLLETIX.FlippedOut.UI.Profile
{
    public class AchievementElement : MonoBehaviour, IDataShower
    {
        
        public void DeleteView()
        {
        }

        public void PopulateView(UIData data, object[] args = null)
        {
        }

        public void PopulateViews(UIData[] data, object[] args = null)
        {
        }
    }
}
