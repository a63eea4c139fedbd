using System.Collections.Generic;
using nl.SOLLETIX.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    public class PlayerPrefsManagerTests : TestBase
    {
        [Fact]
        public void SetValuesNotifyListenersWithOldAndNewAndPersist()
        {
            PlayerPrefsManager.SetInt("volume", 3);
            var seen = new List<(object, object)>();
            PlayerPrefsManager.AddListener("volume", (o, n) => seen.Add((o, n)));

            PlayerPrefsManager.SetInt("volume", 7);
            PlayerPrefsManager.SetInt("volume", 8, quietUpdate: true);

            Assert.Equal(new[] { ((object)3, (object)7) }, seen);
            Assert.True(PlayerPrefsManager.IsDefined("volume"));
            Engine.Reset();
            Assert.Equal(8, PlayerPrefsManager.GetInt("volume"));
        }

        [Fact]
        public void BoolsStringsAndFloatsRoundTripAndMissingKeysThrow()
        {
            PlayerPrefsManager.SetBool("music", true);
            PlayerPrefsManager.SetString("name", "abc");
            PlayerPrefsManager.SetFloat("speed", 1.5f);

            Assert.True(PlayerPrefsManager.GetBool("music"));
            Assert.Equal("abc", PlayerPrefsManager.GetString("name"));
            Assert.Equal(1.5f, PlayerPrefsManager.GetFloat("speed"));
            Assert.Throws<System.ArgumentException>(() => PlayerPrefsManager.GetInt("missing"));

            PlayerPrefsManager.RemovePlayerPref("name");
            Assert.False(PlayerPrefsManager.IsDefined("name"));
        }
    }
}
