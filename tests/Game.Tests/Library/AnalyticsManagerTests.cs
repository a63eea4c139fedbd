using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using nl.SOLLETIX.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    public class AnalyticsManagerTests : TestBase
    {
        static void Manager(bool enable)
        {
            using (Engine.Building())
            {
                new GameObject("Analytics").AddComponent<AnalyticsManager>().Set("m_enableAnalytics", enable).Set("m_logAnalytics", true);
            }
        }

        /// <summary>What the Firebase stand-in got while the action ran.</summary>
        static List<string> Sent(Action action)
        {
            int before = FirebaseAnalytics.Logged.Count;
            action();
            return FirebaseAnalytics.Logged.Skip(before).Select(l => l.Substring("[FirebaseAnalytics] ".Length)).ToList();
        }

        [Fact]
        public void ScreensEventsAndUserDataReachFirebase()
        {
            var sent = Sent(() =>
            {
                Manager(true);
                AnalyticsManager.LogScreenChange("Home", "Menu");
                AnalyticsManager.LogEvent("level_start");
                AnalyticsManager.LogEvent("level_end", new[] { new Parameter("level", 3), new Parameter("time", 12.5) });
                AnalyticsManager.LogEvent("share", new Dictionary<string, string> { { "target", "mail" } });
                AnalyticsManager.SetUserId("u-1");
                AnalyticsManager.SetUserProperty("language", "nl");
            });

            Assert.Equal(new[]
            {
                "SetAnalyticsCollectionEnabled True", "SetCurrentScreen Home (Menu)", "LogEvent level_start",
                "LogEvent level_end {level=3, time=12.5}", "LogEvent share {target=mail}", "SetUserId u-1", "SetUserProperty language = nl"
            }, sent);
        }

        [Fact]
        public void EmptyValuesTheSameScreenAgainAndDisabledAnalyticsSendNothing()
        {
            Assert.Empty(Sent(() => AnalyticsManager.LogScreenChange("Home", "")));
            Manager(true);
            var sent = Sent(() =>
            {
                AnalyticsManager.LogScreenChange("Home", "");
                AnalyticsManager.LogScreenChange("Home", "");
                AnalyticsManager.LogScreenChange("", "");
                AnalyticsManager.LogEvent("");
                AnalyticsManager.SetUserId(null);
                AnalyticsManager.SetUserProperty("", "x");
                AnalyticsManager.SetUserProperty("language", null);
            });
            Assert.Equal(new[] { "SetCurrentScreen Home ()" }, sent);
            Assert.Contains(Logs, l => l.StartsWith("Trying to log screen change, but user is already on the screen"));
            Assert.Equal(5, Errors.Count);

            Manager(false);
            Assert.Empty(Sent(() =>
            {
                AnalyticsManager.LogScreenChange("Levels", "");
                AnalyticsManager.LogEvent("level_start");
                AnalyticsManager.SetUserId("u-1");
            }));
            Assert.Contains("Setting user id to u-1", Logs);
        }
    }
}
