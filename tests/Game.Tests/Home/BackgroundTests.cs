using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Grid = nl.SOLLETIX.FlippedOut.LevelObjects.Grid;

namespace Game.Tests.Home
{
    /// <summary>PCGBackground: the generated menu background and the camera that wanders over it.</summary>
    public class BackgroundTests : HomeTestBase
    {
        Transform BackgroundCamera;

        /// <summary>The camera's mean distance per frame over the next frames.</summary>
        float Speed(int frames)
        {
            float distance = 0;
            for (int i = 0; i < frames; i++)
            {
                Vector3 before = BackgroundCamera.position;
                Engine.Step();
                distance += Vector3.Distance(before, BackgroundCamera.position);
            }
            return distance / frames;
        }

        [Fact]
        public void AFirstStartShowsTheBackgroundAndPicksLevel15WithoutFault()
        {
            PlayerPrefs.SetInt("KEY_LEVEL", 15);
            OpenHomeSignedIn();
            StepUntil(() => GameObject.Find("Grid_Background") != null, 300);
            Click("btn_Play");
            Engine.Step(30);
            Click("btn_Right");
            StepUntil(() => SceneManager.GetActiveScene().name == "Main_Scene", 1500);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheBackgroundWandersOnInTheEditorWithoutHoldingItsBackgroundPanel()
        {
            OpenHomeSignedIn();
            StepUntil(() => GameObject.Find("Grid_Background") != null, 300);
            Click("btn_Left");
            Click("btn_CreateLevel");
            StepUntil(() => SceneManager.GetActiveScene().name == "Level_Editor" && GameObject.Find("Grid_Editor") != null, 600);
            Engine.Step(30);
            Click("btn_Background");
            Assert.NotNull(GameObject.Find("pn_Background"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TheGeneratedGridIsMovedAwayAndTheCameraWandersOverItAtASteadyPace()
        {
            // Home after a played random level: its LevelHolder stays, so the generator builds the
            // menu background.
            var holder = Object.Instantiate(new GameObject("LevelHolder")).AddComponent<LevelHolder>();
            holder.LevelType = LevelHolder.LEVEL_TYPE.RANDOM;
            LoadScene("Home");
            var background = Object.FindObjectOfType<PCGBackground>();
            // Quick legs (the inspector's pace divider), so that many splines pass in a few seconds.
            global::Player.Build.Set(background, "speedDiv", 100f);
            StepUntil(() => GameObject.Find("Grid_Background") != null && GameObject.Find("Grid_Background").transform.position.y == 1000, 300);
            BackgroundCamera = GameObject.Find("PCGBackground Camera").transform;
            var grid = GameObject.Find("Grid_Background").GetComponent<Grid>();
            Assert.Equal(new Vector3(0, 1000), grid.transform.position);
            Assert.Equal("PCGBackground(Clone)", grid.transform.parent.name);

            // Each spline lasts its own legs only: the pace holds.
            float early = Speed(30);
            Engine.Step(90);
            float late = Speed(60);
            Assert.True(late > early * 0.7f, "the camera slowed from " + early + " to " + late + " per frame");
            // Over the grid (the curve may swing a little past its points).
            var p = BackgroundCamera.position;
            Assert.InRange(p.x, -2.5f, grid.Width + 2.5f);
            Assert.InRange(p.y, 997.5f, 1002.5f + grid.Height);

            background.ActionHide();
            Assert.False(grid.gameObject.activeInHierarchy);
            Assert.Equal(0f, Speed(5));
            background.ActionShow();
            Assert.True(grid.gameObject.activeInHierarchy);
            Assert.True(Speed(5) > 0f);

            background.ActionDestroy();
            Engine.Step();
            Assert.False(grid);
            Assert.False(background);
            Assert.False(BackgroundCamera);
            Assert.Empty(Errors);
        }
    }
}
