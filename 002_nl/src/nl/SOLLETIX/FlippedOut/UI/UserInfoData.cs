using System.Collections.Generic;

namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// The signed-in user as the API's login answer gives it, kept in CurrentUserInfo.user.
    /// </summary>
    public class UserInfoData
    {
        public bool b_loggedIn;
        public int i_gems;
        public string s_username;
        public string s_password;
        /// <summary>
        /// Names of the creators this user follows; starts empty, since the login answer has none.
        /// </summary>
        public List<string> Following = new List<string>();
    }
}
