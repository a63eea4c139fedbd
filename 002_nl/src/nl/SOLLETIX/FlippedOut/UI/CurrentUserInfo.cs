/*
 * Holds static fields, shared by all code, for the user info, local user name and current level
 * ID.
 */
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.UI
{
    public class CurrentUserInfo : SingletonBehaviour<CurrentUserInfo>
    {
        public static string localUserName;
        public static UserInfoData user = null;
        public static string currentLevelID;
    }
}
