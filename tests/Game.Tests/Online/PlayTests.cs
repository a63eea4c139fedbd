/*
 * End-to-end online tests against the game's server. A community level made by another user is
 * opened from the Home board, played in Main_Scene and finished; the run must then reach the
 * highscore list, and one like or dislike is allowed per finish. A level built in the editor is
 * test played and uploaded, and the success and failure panels are checked against what the server
 * then lists. The helpers chain in order: open the newest board entry and press play, wait until
 * the player's body is simulated, then fire the chest trigger and wait for the named finish panel.
 */
using System.Linq;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Online
{
    /// <summary>Community levels played from their overview, and custom levels uploaded after a test play.</summary>
    public class PlayTests : OnlineTestBase
    {
        /// <summary>
        /// Null until a scene has built the controller, so the waits check it before using it.
        /// </summary>
        static GameController Game { get { return GameController.Instance; } }

        /// <summary>The newest level's overview on the board, then its Play button: the level is downloaded and played.</summary>
        void PlayNewestLevel()
        {
            OpenLevel(Level(0));
            Click("btn_PlayCommunityLevel");
            WaitUntilPlaying();
        }

        void WaitUntilPlaying()
        {
            // Play counts as begun only when the scene, the controller and the player all exist
            // and the player's Rigidbody2D is no longer kinematic. The ten extra frames let it
            // settle.
            Await(() => SceneManager.GetActiveScene().name == "Main_Scene" && Game != null && Object.FindObjectOfType<PlatformerEntityManager>() != null
                        && !Object.FindObjectOfType<PlatformerEntityManager>().GetComponent<Rigidbody2D>().isKinematic, 60);
            Engine.Step(10);
        }

        /// <summary>The player reaches the chest (the contact the solver would report).</summary>
        void Finish(string panel)
        {
            var player = Object.FindObjectOfType<PlatformerEntityManager>();
            // The chest trigger is called directly with the player's collider, so the finish does
            // not depend on physics bringing them together.
            Engine.Send(Object.FindObjectOfType<ChestScript>().gameObject, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
            Await(() => GameObject.Find(panel) != null);
        }

        [Fact]
        public void PlayDownloadsTheCommunityLevelAndStartsIt()
        {
            SignedInHome(NewUser());
            string name = Unique("play");
            // Made by a second account, and its id is compared with the level id the client
            // records on play.
            string id = NewLevel(name, "maker");

            OpenCommunity();
            PlayNewestLevel();
            Assert.Equal(LevelHolder.LEVEL_TYPE.COMMUNITY, LevelHolder.Instance.LevelType);
            Assert.Equal(name, LevelHolder.Instance.Level.LevelName);
            Assert.Equal(id, CurrentUserInfo.currentLevelID);
            Assert.Equal(name, GameUIController.Instance.levelName);
            // The player must be parented to the level grid once the downloaded level is built.
            Assert.Same(Game.LevelGrid.transform, Object.FindObjectOfType<PlatformerEntityManager>().transform.parent);
            Assert.Empty(Errors);
        }

        [Fact]
        public void FinishingPushesTheRunAndReloadsHighScoresAndTheLevelCanBeLikedAndUnliked()
        {
            string user = NewUser();
            SignedInHome(user);
            string id = NewLevel(Unique("finish"), "maker");
            OpenCommunity();
            PlayNewestLevel();
            // Waits for a clock value with a fraction of at least 0.5, so truncating and rounding
            // differ. For example, 1234.6 ms must be stored as 1234.
            StepUntil(() => Game.TimeMilliseconds % 1 >= 0.5, 3);

            Finish("pn_LevelFinishCommunity");
            // The run is on the server (whole milliseconds, cut as the displays cut them) and the list comes back with it.
            Await(() => Object.FindObjectsOfType<HighscoreElement>().Length > 0);
            var row = Object.FindObjectOfType<HighscoreElement>();
            // The reloaded list shows this run first, under the signed-in user's name.
            Assert.Equal(new[] { "1", user }, new[] { Cell(row, "txt_Rank"), Cell(row, "txt_Name") });
            var best = Send("levels/" + id + "/highscores?page=1", null)["data"][0];
            Assert.Equal(System.Math.Floor(Game.TimeMilliseconds), (double)best["completionTime"]);
            // Exactly one completion and one play are counted for the level.
            Assert.Equal(1, (int)Header(id)["completionCount"]);
            Assert.Equal(1, (int)Header(id)["playCount"]);

            Click("btn_Like");
            Await(() => (int)Header(id)["likes"] == 1);
            // After a like, neither button can be pressed again in this finish panel.
            Assert.False(Button("btn_Like").interactable || Button("btn_Dislike").interactable);

            // Home again (on the board), the same level played and finished, and now disliked.
            Click("btn_CommunityHome");
            // Waits for Home and for the board to have an entry again before replaying.
            Await(() => SceneManager.GetActiveScene().name == "Home" && Level(0) != null);
            PlayNewestLevel();
            Finish("pn_LevelFinishCommunity");
            // The second finish allows a dislike, and the server's like count goes back from 1 to
            // 0.
            Click("btn_Dislike");
            Await(() => (int)Header(id)["likes"] == 0);
            Assert.Empty(Errors);
        }

        /// <summary>A signed-in player's new level in the editor with a player and a goal, test played to its finish.</summary>
        void TestPlayedLevel(string name)
        {
            CurrentUserInfo.localUserName = NewUser();
            // The level is 21 by 16, with solid blocks at x 8 to 12 on row 7. The player stands on
            // them at (9, 8) and the goal at (12, 8).
            LevelEditor.CurrentLevel = new LevelData
            {
                ID = LevelLoader.GetNextLevelID(), LevelName = name, CreatorName = "Creator unknown", Width = 21, Height = 16,
                Objects = Enumerable.Range(8, 5).Select(x => At("0 Block_Solid", x, 7)).Append(At("1 Entity_Player", 9, 8)).Append(At("2 Entity_Goal", 12, 8)).ToArray()
            };
            LoadScene("Level_Editor");
            // Gives the editor scene time to load the level before its test button is pressed.
            Engine.Step(120);
            Click("btn_Test");
            Await(() => Game != null && Game.ReadyToStart && Object.FindObjectOfType<PlatformerEntityManager>() != null);
            Engine.Step(30);
            Finish("pn_LevelFinish");
            // Upload is offered only from the finish panel of a test play, so this comes last.
            Click("btn_Upload");
        }

        [Fact]
        public void UploadingATestedLevelPublishesIt()
        {
            string name = Unique("upload");
            TestPlayedLevel(name);
            Click("btn_ConfirmUpload");
            Await(() => GameObject.Find("pn_GoBack") != null);
            Assert.Null(GameObject.Find("pn_Failed"));
            Assert.Equal(name + " is now available\nfor all players to play!", Text("txt_isPublishedText").text);
            // The search uses the unique name, so exactly one stored level must match.
            var stored = (Newtonsoft.Json.Linq.JArray)Send("levels?page=1&search=" + name + "&sort=0", null)["data"];
            Assert.Equal(name, (string)Assert.Single(stored)["name"]);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AFailedUploadShowsTheFailurePanel()
        {
            string name = Unique("refused");
            TestPlayedLevel(name);
            // The session has run out on the server: the upload is refused.
            nl.SOLLETIX.FlippedOut.API.APIManager.Instance.accessToken = "expired";
            Click("btn_ConfirmUpload");
            Await(() => GameObject.Find("pn_Failed") != null);
            Assert.Null(GameObject.Find("pn_GoBack"));
            Assert.StartsWith("We could not publish " + name, Text("txt_UploadFailedText").text);
            Assert.Empty((Newtonsoft.Json.Linq.JArray)Send("levels?page=1&search=" + name + "&sort=0", null)["data"]);
        }
    }
}
