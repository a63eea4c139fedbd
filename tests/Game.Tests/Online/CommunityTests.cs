using System.Linq;
using nl.SOLLETIX.FlippedOut.API;
using nl.SOLLETIX.FlippedOut.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Online
{
    /// <summary>Home's community board and a level's overview with its high scores, play and follow buttons.</summary>
    public class CommunityTests : OnlineTestBase
    {
        static HighscoreElement Score(int index) { return Row<HighscoreElement>("sr_Highscores", index); }

        static ScrollRect List(string name) { return GameObject.Find(name).GetComponent<ScrollRect>(); }

        /// <summary>Each of these users' best time on the level: user i ran it in i seconds.</summary>
        static void Runs(string levelId, string users, int count)
        {
            for (int i = count; i >= 1; i--)
                Form("levels/update/" + levelId, ("completionTime", (i * 1000).ToString()), ("userId", users + i.ToString("D2")));
        }

        [Fact]
        public void TheBoardListsTheNewestLevelsAndAddsTheNextPageAtTheEnd()
        {
            SignedInHome(NewUser());
            string prefix = Unique("list");
            for (int i = 0; i < 12; i++) NewLevel(prefix + "-" + i.ToString("D2"), "maker");

            OpenCommunity();
            Assert.Equal(prefix + "-11", Cell(Level(0), "txt_Header"));
            Assert.Equal("maker", Cell(Level(0), "txt_Description"));
            // A community row backs only play: it shows no edit or delete button.
            Assert.Equal(new[] { "btn_LevelPlay" }, Level(0).GetComponentsInChildren<Button>().Select(b => b.name));
            var list = List("sr_CommunityLevels");
            Assert.Equal(10 * 200f, list.content.rect.height);

            // Scrolled to the end of the first page: the next page is asked for and added below it.
            list.verticalNormalizedPosition = 0f;
            Await(() => list.content.rect.height > 10 * 200f);
            list.content.anchoredPosition = new Vector2(0, 10 * 200f);
            Engine.Step();
            Assert.Equal(prefix + "-01", Cell(Level(10), "txt_Header"));
            Assert.Equal(prefix + "-00", Cell(Level(11), "txt_Header"));

            // Back at the top, the newest level is the first row again.
            list.verticalNormalizedPosition = 1f;
            Engine.Step();
            Assert.Equal(prefix + "-11", Cell(Level(0), "txt_Header"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheOverviewRanksHighScoresPageByPageOrAsksToBeFirst()
        {
            SignedInHome(NewUser());
            string empty = Unique("empty"), scored = Unique("scored");
            NewLevel(empty, "maker");
            Runs(NewLevel(scored, "maker"), scored, 12);

            OpenCommunity();
            OpenLevel(Level(0));
            Await(() => Score(0) != null);
            Assert.Equal(scored.ToUpper(), Text("txt_Name").text);
            Assert.Equal(new[] { "1", scored + "01", "00:01:00" }, new[] { Cell(Score(0), "txt_Rank"), Cell(Score(0), "txt_Name"), Cell(Score(0), "txt_Time") });
            Assert.Equal("2", Cell(Score(1), "txt_Rank"));
            Assert.Equal(string.Empty, Text("txt_beTheFirst").text);

            // Scrolled to the end: the next page follows on with its ranks.
            var list = List("sr_Highscores");
            list.verticalNormalizedPosition = 0f;
            Await(() => list.content.rect.height > 10 * 100f);
            list.content.anchoredPosition = new Vector2(0, 10 * 100f);
            Engine.Step();
            Assert.Equal(new[] { "11", scored + "11", "00:11:00" }, new[] { Cell(Score(10), "txt_Rank"), Cell(Score(10), "txt_Name"), Cell(Score(10), "txt_Time") });
            Assert.Equal("12", Cell(Score(11), "txt_Rank"));

            Await(() => !BoardAnimating());
            Click("btn_BackCommunityLevel");
            OpenLevel(Level(1));
            Await(() => Text("txt_beTheFirst").text.Length > 0);
            Assert.Equal("Be the first to play\n" + empty.ToUpper() + "!", Text("txt_beTheFirst").text);
            Assert.Null(Score(0));
            Assert.Empty(Errors);
        }

        [Fact]
        public void HighScoresStillLoadAfterAnOverviewWasLeftBeforeItsReply()
        {
            SignedInHome(NewUser());
            string second = Unique("second"), first = Unique("first");
            Runs(NewLevel(second, "maker"), second, 1);
            Runs(NewLevel(first, "maker"), first, 1);
            OpenCommunity();

            // The back key goes down as the first overview opens and comes up in the frame after it
            // asked for its high scores: the view is cleared before the reply is in.
            Await(() => !BoardAnimating());
            Input.SetKey(KeyCode.Escape, true);
            Level(0).transform.Find("btn_LevelPlay").GetComponent<Button>().onClick.Invoke();
            StepUntil(() => Text("txt_Name") != null && Text("txt_Name").text.Length > 0, 120);
            var select = Object.FindObjectOfType<nl.SOLLETIX.FlippedOut.UI.CommunityLevels.CommunityLevelsSelect>();
            Input.SetKey(KeyCode.Escape, false);
            Engine.Step();
            Assert.Null(Text("txt_Name"));
            // The left level's request no longer holds the next level back.
            Await(() => !(bool)global::Player.Build.Get(select, "inRequest"), 10);

            OpenLevel(Level(1));
            Assert.Equal(second.ToUpper(), Text("txt_Name").text);
            Await(() => Score(0) != null);
            Assert.Equal(second + "01", Cell(Score(0), "txt_Name"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void ALevelOpenedBeforeTheLastOnesHighScoresCameShowsItsOwn()
        {
            SignedInHome(NewUser());
            string second = Unique("second"), first = Unique("first");
            Runs(NewLevel(second, "maker"), second, 1);
            Runs(NewLevel(first, "maker"), first, 1);
            OpenCommunity();

            // A slow server: the first level's high scores are still on their way when the player
            // goes back and opens the next level.
            object server = global::Player.Build.Get(Server, "gate");
            System.Threading.Monitor.Enter(server);
            try
            {
                OpenLevel(Level(0));
                Await(() => !BoardAnimating());
                Click("btn_BackCommunityLevel");
                OpenLevel(Level(1));
            }
            finally { System.Threading.Monitor.Exit(server); }
            Await(() => Score(0) != null);
            Engine.Step(30);
            Assert.Equal(second.ToUpper(), Text("txt_Name").text);
            Assert.Equal(second + "01", Cell(Score(0), "txt_Name"));
            Assert.Null(Score(1));
            Assert.Empty(Errors);
        }

        [Fact]
        public void AFailedDownloadShowsAnErrorAndPlayCanBePressedAgain()
        {
            SignedInHome(NewUser());
            NewLevel(Unique("gone"), "maker");
            OpenCommunity();
            OpenLevel(Level(0));

            // The session has run out on the server: the download is refused.
            APIManager.Instance.accessToken = "expired";
            Button("btn_PlayCommunityLevel").onClick.Invoke();
            Assert.False(Button("btn_PlayCommunityLevel").interactable);
            Await(() => Text("txt_Title") != null);
            Assert.Equal("Network-Error", Text("txt_Title").text);
            Assert.True(Button("btn_PlayCommunityLevel").interactable);
            Assert.Equal("Home", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void FollowingACreatorAddsThemToTheProfileAndUnfollowingTakesThemOff()
        {
            string name = NewUser();
            SignedInHome(name);
            string creator = Unique("maker"), level = Unique("follow");
            NewLevel(level, creator);
            OpenCommunity();
            OpenLevel(Level(0));
            var following = GameObject.Find("pn_Profile").transform.Find("Following");

            Click("btn_FollowCreator");
            Assert.Equal(new[] { creator }, CurrentUserInfo.user.Following);
            Assert.Equal(name, Text("txt_ProfileUserName").text);
            Assert.Equal(1, following.childCount);
            Assert.Equal(level.ToUpper(), Text("txt_Name").text);

            Click("btn_UnfollowCreator");
            Assert.Empty(CurrentUserInfo.user.Following);
            Assert.Equal(0, following.childCount);
            Assert.Equal(level.ToUpper(), Text("txt_Name").text);
            Assert.Empty(Errors);
        }
    }
}
