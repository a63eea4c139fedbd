using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
using Firebase.Analytics;
#endif

namespace nl.SOLLETIX.Managers
{
    /// <summary>
    /// A singleton that logs analytical data
    /// </summary>
    public class AnalyticsManager : SingletonBehaviour<AnalyticsManager>
    {
        #region Private Variables
        /// <summary>
        /// Bool to enable analytics
        /// </summary>
        private static bool s_enableAnalytics;

        /// <summary>
        /// Bool to enable log analytics
        /// </summary>
        private static bool s_logAnalytics;

        /// <summary>
        /// Bool to enable analytics
        /// </summary>
        [SerializeField] private bool m_enableAnalytics;

        /// <summary>
        /// Bool to enable log analytics
        /// </summary>
        [SerializeField] private bool m_logAnalytics;

        /// <summary>
        /// The name of the previous screen the player visited
        /// </summary>
        private string m_previousScreen;
        #endregion

        #region Public Properties
        /// <summary>
        /// Bool to enable analytics
        /// </summary>
        public bool EnableAnalytics { get { return m_enableAnalytics; } }

        /// <summary>
        /// Bool to enable log analytics
        /// </summary>
        public bool LogAnalytics { get { return m_logAnalytics; } }

        /// <summary>
        /// The name of the screen the user visited before
        /// </summary>
        public string PreviousScreen { get { return m_previousScreen ?? "None"; } }
        #endregion
        
        #region MonoBehaviour Callbacks
        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// 
        /// Is overridden to set a couple of variables and to enable analytics collection.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            s_enableAnalytics = m_enableAnalytics;
            s_logAnalytics = m_logAnalytics;

            DontDestroyOnLoad(transform.gameObject);

            if (m_enableAnalytics)
            {
#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
                FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
#endif
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Logs the change of a screen.
        /// </summary>
        /// <param name="a_screenName">The name of the screen to visit.</param>
        /// <param name="a_screenClass">The class of the screen to visit.</param>
        public static void LogScreenChange(string a_screenName, string a_screenClass)
        {
            if (Instance == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(a_screenName))
            {
                if (s_logAnalytics)
                {
                    Debug.LogError("Trying to log empty screen name, for changing screens from " + Instance.PreviousScreen);
                }
                return;
            }

            if (a_screenName.Equals(Instance.PreviousScreen))
            {
                if (s_logAnalytics)
                {
                    Debug.LogWarning("Trying to log screen change, but user is already on the screen. Screen: " + Instance.PreviousScreen);
                }
                return;
            }

            if (s_logAnalytics)
            {
                Debug.Log("Logging screen change: from " + Instance.PreviousScreen + " to " + a_screenName + ", screen class: " + a_screenClass);
            }

            if (s_enableAnalytics)
            {
#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
                FirebaseAnalytics.SetCurrentScreen(a_screenName, a_screenClass);
#endif
            }

            Instance.m_previousScreen = a_screenName;
        }

        /// <summary>
        /// Logs an event.
        /// </summary>
        /// <param name="a_event">The name of the event</param>
        public static void LogEvent(string a_event)
        {
            if (string.IsNullOrEmpty(a_event))
            {
                if (s_logAnalytics)
                {
                    Debug.LogError("Trying to log empty string");
                }
                return;
            }

            if (s_logAnalytics)
            {
                Debug.Log("Logging event: " + a_event);
            }

            if (s_enableAnalytics)
            {
#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
                FirebaseAnalytics.LogEvent(a_event);
#endif
            }
        }

#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
        /// <summary>
        /// Logs an event.
        /// </summary>
        /// <param name="a_event">The name of the event</param>
        /// <param name="a_parameters">Different parameters for the event</param>
        public static void LogEvent(string a_event, Parameter[] a_parameters)
        {
            if (string.IsNullOrEmpty(a_event))
            {
                if (s_logAnalytics)
                {
                    Debug.LogError("Trying to log empty string");
                }
                return;
            }

            if (s_logAnalytics)
            {
                Debug.Log("Logging event: " + a_event + " with " + a_parameters.Length + " parameters");
            }

            if (s_enableAnalytics)
            {
#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
                FirebaseAnalytics.LogEvent(a_event, a_parameters);
#endif
            }
        }
#endif

        /// <summary>
        /// Logs an event with its parameters given as names and values.
        /// </summary>
        /// <param name="a_event">The name of the event</param>
        /// <param name="a_parameters">The parameters' names and values</param>
        public static void LogEvent(string a_event, Dictionary<string, string> a_parameters)
        {
#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
            LogEvent(a_event, a_parameters.Select(a_pair => new Parameter(a_pair.Key, a_pair.Value)).ToArray());
#endif
        }

        /// <summary>
        /// Sets the user id.
        /// </summary>
        /// <param name="a_userId">The id.</param>
        public static void SetUserId(string a_userId)
        {
            if (string.IsNullOrEmpty(a_userId))
            {
                if (s_logAnalytics)
                {
                    Debug.LogError("Trying to set user id, but the id is empty");
                }
                return;
            }

            if (s_logAnalytics)
            {
                Debug.Log("Setting user id to " + a_userId);
            }

            if (s_enableAnalytics)
            {
#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
                FirebaseAnalytics.SetUserId(a_userId);
#endif
            }
        }

        /// <summary>
        /// Sets the user property.
        /// </summary>
        /// <param name="a_propertyName">The name of the property</param>
        /// <param name="a_propertyValue">The value of the property</param>
        public static void SetUserProperty(string a_propertyName, string a_propertyValue)
        {
            if (string.IsNullOrEmpty(a_propertyName))
            {
                if (s_logAnalytics)
                {
                    Debug.LogError("Trying to set user property without a key");
                }
                return;
            }

            if (a_propertyValue == null)
            {
                if (s_logAnalytics)
                {
                    Debug.LogError("Trying to set user property " + a_propertyName + "  without a value");
                }
                return;
            }

            if (s_logAnalytics)
            {
                Debug.Log("User property " + a_propertyName + " set to " + a_propertyValue);
            }

            if (s_enableAnalytics)
            {
#if UNITY_IOS || UNITY_ANDROID || UNITY_STANDALONE_WIN || UNITY_STANDALONE_OSX || UNITY_STANDALONE_LINUX || UNITY_STANDALONE || UNITY_EDITOR
                FirebaseAnalytics.SetUserProperty(a_propertyName, a_propertyValue);
#endif
            }
        }
        #endregion
    }
}
