/*
 * Defines data holders for UI screens and generates random sample levels and users, so display
 * code can be exercised without a backend. CommunityLevelDataExample builds random levels, each
 * with a creator from UserDataExample. UserDataExample builds users, optionally with followed
 * users and achievements. All randomness comes from UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.UI
{
    /// <summary>
    /// An empty abstract base with a protected constructor, so it can only be created through a
    /// subclass.
    /// </summary>
    abstract public class UIData
    {
        protected UIData()
        { }
    }

    public class LevelDataExample
    {
        public string Name;
        public int Likes;
        public int PlayCount;
        public float CompletionRate;
        public UserDataExample CreatedBy;
        public DateTime UploadDate;
    }

    /// <summary>
    /// A class to hold example data to act as if acting as backend data.
    /// Only to be used for ErrorChecking.
    /// </summary>
    public class CommunityLevelDataExample : LevelDataExample
    {
        /// <summary>
        /// Generates a bunch of random communitydata to display on the screen.
        /// </summary>
        /// <returns>A new array with community leveldata</returns>
        public static CommunityLevelDataExample[] GenerateRandomExample()
        {
            // Integer Range excludes the maximum, so 3 to 9 levels are produced.
            int amount = UnityEngine.Random.Range(3, 10);
            CommunityLevelDataExample[] levels = new CommunityLevelDataExample[amount];
            for (var i = 0; i < amount; i++)
            {
                CommunityLevelDataExample communityLevelData = new CommunityLevelDataExample();
                communityLevelData.Name = UIDataExamples.RandomName();
                // Creators are generated with loop false, so they carry no gems, following list or
                // achievements.
                communityLevelData.CreatedBy = UserDataExample.GenerateRandomExample(false);
                communityLevelData.Likes = UnityEngine.Random.Range(0, 1000);
                communityLevelData.PlayCount = UnityEngine.Random.Range(1000, 100000);
                // Formatting to "00.0" and parsing back rounds the rate to one decimal, so 42.37
                // becomes 42.4.
                communityLevelData.CompletionRate = float.Parse(UnityEngine.Random.Range(0.0f, 100f).ToString("00.0"));
                // The date starts at today's midnight, is shifted by the drawn day offset, then
                // moved forward by 0 to 23 hours.
                communityLevelData.UploadDate = System.DateTime.Today.AddDays(UnityEngine.Random.Range(0, -60)).AddHours(UnityEngine.Random.Range(0, 24));
                levels[i] = communityLevelData;
            }
            return levels;
        }
    }

    public class AchievementDataExample
    {
        public string Name;
        public float Progress;

    }
    /// <summary>
    /// A class to hold UIData that contains Usernames and their level(s).
    /// </summary>
    public class UserDataExample
    {
        public string UserName;
        public int UserProfilePicture;
        public int Gems;
        public List<UserDataExample> following;
        public AchievementDataExample[] achievements;

        /// <summary>
        /// Instantiates a random UserData with 2 - 5 following data.
        /// </summary>
        /// <param name="loop">Whether it has additional data</param>
        public static UserDataExample GenerateRandomExample(bool loop)
        {
            UserDataExample userData = new UserDataExample();
            // Two random names joined by a space character.
            userData.UserName = UIDataExamples.RandomName() + ' ' + UIDataExamples.RandomName();
            // A value from 0 to 2, since the integer maximum is excluded.
            userData.UserProfilePicture = UnityEngine.Random.Range(0, 3);
            // Only a caller passing true gets the extra data. Followed users are generated with
            // false, so recursion stops after one level and their following and achievements stay
            // null.
            if (loop)
            {
                userData.Gems = UnityEngine.Random.Range(1000, 8000);

                // Produces 2 to 5 followed users, then 5 or 6 achievements with progress between 0
                // and 100.
                int amount = UnityEngine.Random.Range(2, 6);
                userData.following = new List<UserDataExample>();
                for (var i = 0; i < amount; i++)
                {
                    userData.following.Add(GenerateRandomExample(false));
                }
                amount = UnityEngine.Random.Range(5, 7);
                userData.achievements = new AchievementDataExample[amount];
                for (var i = 0; i < amount; i++)
                {
                    userData.achievements[i] = new AchievementDataExample() { Name = UIDataExamples.RandomName(), Progress = UnityEngine.Random.Range(0, 100f) };
                }
            }
            return userData;
        }
    }
}
