// Stand-in for Firebase Analytics' FirebaseAnalytics (plain C#, no Unity): an analytics service, so
// it only logs what it gets (Debug.Log); the logged lines are also readable through Logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        static readonly List<string> s_logged = new List<string>();

        /// <summary>Every line this stand-in has logged, oldest first (stand-in only, for tests).</summary>
        public static IReadOnlyList<string> Logged { get { return s_logged; } }

        public static void SetAnalyticsCollectionEnabled(bool enabled) { Log("SetAnalyticsCollectionEnabled " + enabled); }
        public static void SetCurrentScreen(string screenName, string screenClass) { Log("SetCurrentScreen " + screenName + " (" + screenClass + ")"); }
        public static void LogEvent(string name) { Log("LogEvent " + name); }
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p == null ? "null" : p.ToString()));
            Log("LogEvent " + name + " {" + args + "}");
        }
        public static void SetUserId(string userId) { Log("SetUserId " + userId); }
        public static void SetUserProperty(string name, string property) { Log("SetUserProperty " + name + " = " + property); }

        static void Log(string line)
        {
            line = "[FirebaseAnalytics] " + line;
            s_logged.Add(line);
            Debug.Log(line);
        }
    }
}
