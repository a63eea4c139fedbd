using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

namespace nl.SOLLETIX.Utils
{
    /// <summary>Facts about the running application, such as the address of its store page.</summary>
    public class AppInfos : SingletonBehaviour<AppInfos>
    {
        /// <summary>
        /// The store page of this application: the App Store page of iOSAppID on an iPhone when it is
        /// given, else the Play Store page of the application's identifier.
        /// </summary>
        public string GetStoreURL(string iOSAppID)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer && !string.IsNullOrEmpty(iOSAppID))
            {
                return "https://itunes.apple.com/app/id" + iOSAppID;
            }

            return "https://play.google.com/store/apps/details?id=" + Application.identifier;
        }
    }
}
