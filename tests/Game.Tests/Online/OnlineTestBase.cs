using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Home;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Online
{
    /// <summary>
    /// The online jobs against the shared server stand-in: every test makes its own users and levels
    /// (unique names) and sets them up over plain HTTP; the jobs themselves run from the scenes' buttons.
    /// </summary>
    public abstract class OnlineTestBase : SceneTestBase
    {
        static readonly HttpClient s_http = new HttpClient();

        protected OnlineTestBase() { FreshStart(); }

        public override void Dispose()
        {
            FreshStart();
            base.Dispose();
        }

        /// <summary>A fresh start of the game: the statics that outlive scenes are back at their start values.</summary>
        static void FreshStart()
        {
            CurrentUserInfo.currentLevelID = null;
            nl.SOLLETIX.FlippedOut.Game.GameController.SetLevelOptions(0, false, false);
        }

        protected static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        protected static Text Text(string name) { return global::Player.Program.Find<Text>(name); }

        // ---------------------------------------------------------------- server set-up over HTTP

        protected static JObject Send(string route, HttpContent body, string token = null)
        {
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, Server.BaseUrl + "/" + route) { Content = body };
            if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
            var response = s_http.SendAsync(request).Result;
            Assert.True(response.IsSuccessStatusCode, route + ": " + (int)response.StatusCode);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        protected static JObject Form(string route, params (string key, string value)[] fields)
        {
            return Send(route, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.key, f.value))));
        }

        protected static string NewUser()
        {
            string name = Unique("user");
            Form("users", ("username", name), ("password", Password));
            return name;
        }

        protected static KeyValuePair<LevelObject, int[]> At(string block, int x, int y)
        {
            return new KeyValuePair<LevelObject, int[]>(new LevelObject(block), new[] { x, y });
        }

        /// <summary>Uploads a small playable level as the game posts one (LevelData.ToJSON wants the scene's APIManager); returns its id.</summary>
        protected static string NewLevel(string name, string creator)
        {
            var objects = Enumerable.Range(0, 6).Select(x => At("0 Block_Solid", x, 0)).Append(At("1 Entity_Player", 1, 1)).Append(At("2 Entity_Goal", 4, 1));
            var level = new LevelData { LevelName = name, CreatorName = creator, Width = 12, Height = 8, Objects = objects.ToArray(), Masters = new Vector2[0] };
            return Send("levels", new StringContent(level.ToJSON(), Encoding.UTF8, "application/json"))["data"]["id"].ToString();
        }

        /// <summary>The level's header as the list gives it.</summary>
        protected static JObject Header(string id)
        {
            for (int page = 1; ; page++)
            {
                var data = (JArray)Send("levels?page=" + page + "&search=&sort=0", null)["data"];
                Assert.NotEmpty(data);
                foreach (JObject level in data) if (level["id"].ToString() == id) return level;
            }
        }

        // ---------------------------------------------------------------- the game

        /// <summary>A signed-up player starting the game: Home logs in from the stored credentials and shows the menu.</summary>
        protected void SignedInHome(string name)
        {
            PlayerPrefs.SetString("Username", name);
            PlayerPrefs.SetString("Password", Password);
            OpenHome();
        }

        /// <summary>Home's COMMUNITY button: the board loads its first page.</summary>
        protected void OpenCommunity()
        {
            Click("btn_Right");
            Await(() => Level(0) != null);
        }

        /// <summary>The shown row of a pooled list (a ScrollRect's object) at that place in the list, or null.</summary>
        protected static T Row<T>(string list, int index) where T : Component
        {
            var content = GameObject.Find(list).GetComponent<ScrollRect>().content;
            return content.GetComponentsInChildren<T>().FirstOrDefault(r =>
                Mathf.RoundToInt(-((RectTransform)r.transform).anchoredPosition.y / r.GetComponent<LayoutElement>().minHeight) == index);
        }

        protected static LevelElement Level(int index) { return Row<LevelElement>("sr_CommunityLevels", index); }

        protected static string Cell(Component row, string text) { return row.transform.Find(text).GetComponent<Text>().text; }

        /// <summary>The community board or its level overview is animating (the menu background's camera tweens all the while).</summary>
        protected static bool BoardAnimating()
        {
            return LeanTween.isTweening(GameObject.Find("pn_Community")) || LeanTween.isTweening(GameObject.Find("pn_LevelOverview"));
        }

        /// <summary>A row's play button: the overview opens and loads its first page of high scores.</summary>
        protected void OpenLevel(LevelElement row)
        {
            Await(() => !BoardAnimating());
            row.transform.Find("btn_LevelPlay").GetComponent<Button>().onClick.Invoke();
            Await(() => Text("txt_Name") != null && Text("txt_Name").text.Length > 0);
        }
    }
}
