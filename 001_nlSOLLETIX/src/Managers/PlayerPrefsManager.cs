/*
 * Wraps Unity PlayerPrefs under a fixed key prefix and adds per-key change notification. All four
 * getters throw if the prefixed key is absent. Each setter reads the old value and deletes the key
 * when it holds a sentinel ("ERROR", int.MinValue or float.MinValue), then writes and saves the
 * new value and passes both values to CheckAndHandleEvent. Bools are stored as strings, so GetBool
 * and GetString read the same entry. Listeners can only be added to keys already stored, and
 * removing a pref also drops its listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace nl.SOLLETIX.Managers
{
    /// <summary>
    /// Manager for playerpref data
    /// </summary>
    public static class PlayerPrefsManager
    {
        /// <summary>
        /// Root
        /// </summary>
        private const string Key_Root = "SOLLETIX_Setting_";
        /// <summary>
        /// Callers pass the unprefixed key and the prefix is added on every PlayerPrefs call, so
        /// "Volume" is stored as "SOLLETIX_Setting_Volume".
        /// </summary>
        public static bool IsDefined(string key) => PlayerPrefs.HasKey(Key_Root + key);
        public static string GetString(string key)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            // The setters treat "ERROR" as a sentinel for an unusable stored value.
            return PlayerPrefs.GetString(Key_Root + key, "ERROR");
        }
        public static bool GetBool(string key)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            return StringToBool(PlayerPrefs.GetString(Key_Root + key, "ERROR"));
        }
        public static float GetFloat(string key)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            return PlayerPrefs.GetFloat(Key_Root + key, float.MinValue);
        }
        public static int GetInt(string key)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            return PlayerPrefs.GetInt(Key_Root + key, int.MinValue);
        }
        public static void SetString(string key, string value, bool quietUpdate = false)
        {
            string oldValue = null;
            // When the old value is the "ERROR" sentinel, the key is deleted first, which also
            // drops its listeners, and listeners would see null as the old value.
            if (IsDefined(key))
            {
                oldValue = GetString(key);
                if (oldValue.Equals("ERROR"))
                {
                    oldValue = null;
                    RemovePlayerPref(key);
                }
            }
            PlayerPrefs.SetString(Key_Root + key, value);
            // Saving after every write flushes the change to storage right away instead of waiting
            // for application exit.
            PlayerPrefs.Save();
            // quietUpdate is inverted here: true suppresses notification, but the listener entry
            // is still ensured.
            CheckAndHandleEvent(key, oldValue, value, !quietUpdate);
        }
        public static void SetBool(string key, bool value, bool quietUpdate = false)
        {
            // false stands for both "no key" and "stored value was false", so listeners cannot
            // tell a new key from one that held false.
            bool oldValue = false;
            if (IsDefined(key))
            {
                string dataStr = GetString(key);
                if (dataStr.Equals("ERROR"))
                {
                    RemovePlayerPref(key);
                }
                else
                {
                    oldValue = StringToBool(dataStr);
                }
            }
            PlayerPrefs.SetString(Key_Root + key, BoolToString(value));
            PlayerPrefs.Save();
            CheckAndHandleEvent(key, oldValue, value, !quietUpdate);
        }
        public static void SetInt(string key, int value, bool quietUpdate = false)
        {
            // int.MinValue doubles as the sentinel. A stored int.MinValue deletes the key and its
            // listeners before the write, so no listener is notified for that call.
            int oldValue = int.MinValue;
            if (IsDefined(key))
            {
                oldValue = GetInt(key);
                if (oldValue.Equals(int.MinValue))
                {
                    RemovePlayerPref(key);
                }
            }
            PlayerPrefs.SetInt(Key_Root + key, value);
            PlayerPrefs.Save();
            CheckAndHandleEvent(key, oldValue, value, !quietUpdate);
        }
        public static void SetFloat(string key, float value, bool quietUpdate = false)
        {
            float oldValue = float.MinValue;
            if (IsDefined(key))
            {
                oldValue = GetFloat(key);
                if (oldValue.Equals(float.MinValue))
                {
                    RemovePlayerPref(key);
                }
            }
            PlayerPrefs.SetFloat(Key_Root + key, value);
            PlayerPrefs.Save();
            CheckAndHandleEvent(key, oldValue, value, !quietUpdate);
        }
        public static void AddListener(string key, PlayerPrefsAction listener)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            // The entry must exist before +=, because the compound assignment reads the dictionary
            // value first and would throw KeyNotFoundException on a missing key. Combining null
            // with a listener gives that listener.
            if (!eventDictionary.ContainsKey(Key_Root + key))
            {
                eventDictionary.Add(Key_Root + key, null);
            }
            eventDictionary[Key_Root + key] += listener;
        }
        public static void AddListeners(string key, List<PlayerPrefsAction> listeners)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            // Each listener goes through AddListener, which repeats the existence check per item.
            foreach (var listener in listeners)
            {
                AddListener(key, listener);
            }
        }
        public static void RemovePlayerPref(string key)
        {
            PlayerPrefs.DeleteKey(Key_Root + key);
            PlayerPrefs.Save();
            eventDictionary.Remove(Key_Root + key);
        }
        public static void RemoveAllPlayerPrefs()
        {
            // DeleteAll removes every PlayerPrefs key, including keys without the prefix.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            eventDictionary.Clear();
        }
        public static void RemoveListener(string key, PlayerPrefsAction listener)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            if (eventDictionary.ContainsKey(Key_Root + key))
            {
                // Removing the last listener leaves a null entry, which CheckAndHandleEvent skips.
                // Removing one that was never added leaves the delegate unchanged.
                eventDictionary[Key_Root + key] -= listener;
            }
        }
        public static void RemoveListeners(string key, List<PlayerPrefsAction> listeners)
        {
            if (!IsDefined(key))
            {
                throw new ArgumentException("PlayerPrefsManager: Key does not exist");
            }
            foreach (var listener in listeners)
            {
                RemoveListener(key, listener);
            }
        }
        /// <summary>
        /// Unlike the other listener methods, this one does not check the key exists. It returns
        /// false when there was no entry.
        /// </summary>
        public static bool RemoveAllListeners(string key) => eventDictionary.Remove(Key_Root + key);

        private static string BoolToString(bool value) => value.ToString();
        /// <summary>
        /// Only the exact text "True" gives true. "true", null, empty or "ERROR" all give false.
        /// </summary>
        private static bool StringToBool(string value) => !string.IsNullOrEmpty(value) && value.Equals(true.ToString());
        private static void CheckAndHandleEvent(string key, object oldValue, object newValue, bool handleIfExists)
        {
            // Listeners run only when an entry exists, notification is enabled and at least one
            // listener is attached. Values arrive boxed as object, so listeners must cast them.
            if (eventDictionary.ContainsKey(Key_Root + key) && handleIfExists && eventDictionary[Key_Root + key] != null)
            {
                eventDictionary[Key_Root + key](oldValue, newValue);
            }
            else
            {
                // After any set, the key has an entry, even one with no listeners.
                if (!eventDictionary.ContainsKey(Key_Root + key))
                {
                    eventDictionary.Add(Key_Root + key, null);
                }
            }
        }
        public delegate void PlayerPrefsAction(object oldValue, object newValue);
        private readonly static Dictionary<string, PlayerPrefsAction> eventDictionary = new Dictionary<string, PlayerPrefsAction>();
    }
}
