/*
 * Play-mode tests load a level, advance it frame by frame with Engine.Step and StepUntil, and then
 * check the live world. They cover a moving platform's path and how the grid tracks it, wrapping
 * at the level edges with copies and parallax, objects that react to contact, loading an object
 * that has no tile, the tiling neighbour matrix, and resetting the camera. Each test starts from
 * PlayLevel, with either a campaign level or a text map. Most end by asserting that Errors is
 * empty, so any logged error fails them.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Flipped_Out.Scripts.UI;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Play
{
    /// <summary>Moving platforms, the wrap-around world, and the level's live objects.</summary>
    public class WorldTests : PlayTestBase
    {
        [Fact]
        public void APlatformFollowsItsWaypointsRebindsToTheGridAndIsRestoredOnRespawn()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 7);   // two blocks from x 5 on waypoints, turning at x 9, over hazards
            var platform = Object.FindObjectOfType<MovingObject>();
            Assert.True(platform.MovementDirection.x > 0.99f);
            // The count of wrapper children with this name pins the platform's built shape, so
            // changing how blocks are wrapped changes this number.
            Assert.Equal(8, platform.GetComponentsInChildren<Transform>().Count(t => t.name == "Container for: (Clone)"));

            // Waits up to 400 frames for the platform to reverse at its turn, then 60 more so it
            // is partway back.
            StepUntil(() => platform.MovementDirection.x < -0.99f, 400);
            Engine.Step(60);
            // Each Solid child must be the object that the grid cell under its current position
            // holds on the block layer, while its start cell (5, 2) is empty, so the grid follows
            // the moving blocks.
            var blocks = platform.transform.Cast<Transform>().Where(t => t.name == "Solid").ToArray();
            foreach (var block in blocks)
                Assert.Same(block.gameObject, Game.LevelGrid.GetCellAt(block.position).ContentOnBlockLayer.MyObject);
            Assert.Null(Game.LevelGrid.GetCellAt(new Vector2(5f, 2f)).ContentOnBlockLayer);

            // Fallen onto the hazards: the platform goes back to where it was at the last checkpoint (the level's start).
            Touch(Player, Find<BoxCollider2D>(c => c.CompareTag("Enemy")), "OnTriggerStay2D");
            // The game-over panel must appear and then go away, within 120 frames each, before the
            // platform's x is compared with 5 to one decimal place.
            StepUntil(() => Game.pn_GameOver.activeSelf, 120);
            StepUntil(() => !Game.pn_GameOver.activeSelf, 120);
            Assert.Equal(5f, platform.transform.position.x, 1);
            Assert.Empty(Errors);
        }

        [Fact]
        public void CrossingAnEdgeWrapsThePlayerWhileCopiesShowTheOtherSide()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);   // 16 wide; ground row y 0
            // The fakeBlock copies repeat the ground one cell past each edge, at x 16 and at x -1.
            var names = Object.FindObjectsOfType<Transform>().Where(t => t.name == "fakeBlock").Select(t => (Vector2)t.position).ToList();
            Assert.Contains(new Vector2(16f, 0f), names);
            Assert.Contains(new Vector2(-1f, 0f), names);

            var layer = Object.FindObjectOfType<ParallaxManager>().transform.GetChild(0);
            // The parallax position is read one frame after moving the player near the edge, so
            // the later comparison measures only the wrap frame.
            Player.transform.position = new Vector3(15.2f, 1f);
            Engine.Step();
            float before = layer.position.x;

            // Walking right over the edge: the player comes in on the left, its copy shows at the right.
            Player.transform.position = new Vector3(15.9f, 1f);
            Engine.Step();
            Assert.Equal(new Vector3(-0.5f, 1f), Player.transform.position);
            // The shadow at x 15.5 lies exactly one level width (16) from the wrapped player at
            // -0.5.
            Assert.Contains(new Vector2(15.5f, 1f), Object.FindObjectsOfType<WarpShadow>().Select(w => (Vector2)w.transform.position));
            // The background moves on the way it moved before the edge (against the walk).
            Assert.True(layer.position.x < before);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AFalseFloorCrumblesATrampolineBouncesAndAMushroomNods()
        {
            PlayLevel(Map(
                "................",
                "................",
                ".P....m.......G.",
                "####F###J#######"));
            var floor = Object.FindObjectOfType<FalseFloor>();
            Touch(floor, Player);
            Engine.Step();
            // Unity's overloaded == reports a destroyed object as null even though the C#
            // reference remains, so Assert.Null would not see the removal.
            Assert.True(floor == null);
            Assert.NotNull(GameObject.Find("FalseFloorRocks(Clone)"));

            var trampoline = Object.FindObjectOfType<Trampoline>();
            // The collision is delivered directly, and the animator flag is read with no frame
            // stepped in between.
            Engine.Send(trampoline.gameObject, "OnCollisionEnter2D",
                new Collision2D(Player.GetComponent<Collider2D>(), trampoline.GetComponent<Collider2D>()));
            Assert.True(trampoline.GetComponent<Animator>().GetBool("boing"));

            Engine.Step(6 * 60);
            Assert.True(Object.FindObjectOfType<Mushroom>().GetComponent<Animator>().GetBool("boing"));
            // Nothing on the player receives the trampoline's push (OnJumpInputDown): Unity logs that.
            Assert.All(Errors, e => Assert.Contains("OnJumpInputDown has no receiver", e));
        }

        [Fact]
        public void ALevelLoadsPastAnObjectWithoutATileAndABigSpriteGetsOneCopyPerEdge()
        {
            // The prefab is shared by every test, so its sprite is swapped only inside try and
            // restored in finally.
            var renderer = Block.Blocks["13 Decoration_Mushroom"].GetPrefab().GetComponentInChildren<SpriteRenderer>();
            Sprite small = renderer.sprite;
            renderer.sprite = Sprite.Create(new Texture2D(12, 12), new Rect(0, 0, 12, 12), new Vector2(0.5f, 0.5f), 4f);   // 3 by 3
            try
            {
                var level = Map(
                    "...............m",   // in the top right corner: copies to the left, below and diagonally
                    "................",
                    ".P............G.",
                    "################");
                // A LevelObject built with no arguments is appended at (5, 2), and the level must
                // still load without errors.
                level.Objects = level.Objects.Append(new KeyValuePair<LevelObject, int[]>(new LevelObject(), new[] { 5, 2 })).ToArray();
                PlayLevel(level);
                var mushroom = Object.FindObjectsOfType<Mushroom>().Single();
                // A 3 by 3 sprite in the top-right corner crosses the right and top edges, giving
                // three copies: the list and the children tagged Empty both count three.
                Assert.Equal(3, mushroom.warpFakeMushrooms.Count);
                Assert.Equal(3, mushroom.transform.Cast<Transform>().Count(t => t.CompareTag("Empty")));
                Assert.Empty(Errors);
            }
            finally { renderer.sprite = small; }
        }

        [Fact]
        public void TheTilingMatrixHoldsEachSolidBlocksNeighbours()
        {
            // Bits: up 1, right 2, down 4, left 8; the player is no tile.
            Assert.Equal(new[] { new[] { 1, -1 }, new[] { 6, 8 } }, Tiling.GetMatrix(Map("##", "#P")));
        }

        [Fact]
        public void ARestartOfAClampedViewFreesItsTexturesAndKeepsTheLevelLimits()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);
            var view = InfiniteCamera.Instance;
            // After clamping, showing the limits and a reset, four LevelLimit copies still hang
            // under the camera.
            view.ClampOnXAxis();
            view.DisplayLevelLimits();
            view.Reset();
            Engine.Step(5);
            Assert.Equal(4, view.transform.Cast<Transform>().Count(t => t.name == "LevelLimit(Clone)"));

            // global:: reaches the Player namespace past this class's Player member; the private
            // fields are read before the second Reset and must then compare equal to null under
            // Unity's ==.
            var render = (RenderTexture)global::Player.Build.Get(view, "renderTexture");
            var bordered = (Texture2D)global::Player.Build.Get(view, "texture");
            view.Reset();
            Engine.Step(5);
            Assert.True(render == null && bordered == null);
            Assert.Empty(Errors);
        }
    }
}
