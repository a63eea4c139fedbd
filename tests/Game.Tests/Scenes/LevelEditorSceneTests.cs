/*
 * Puts a preset starter level into LevelEditor.CurrentLevel, loads the editor scene, steps 300
 * frames and checks that the scene's grid holds it.
 */
using System.Collections.Generic;
using System.Linq;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using UnityEngine;
using Xunit;

namespace Game.Tests.Scenes
{
    public class LevelEditorSceneTests : SceneTestBase
    {
        [Fact]
        public void EditorLoadsTheNewLevelIntoItsGrid()
        {
            // The starter level as LevelEditorMain.CreateLevel builds it.
            LevelEditor.CurrentLevel = new LevelData
            {
                ID = LevelLoader.GetNextLevelID(),
                LevelName = RandomLevelName.GetRandomLevelName(null),
                CreatorName = "Creator unknown",
                Width = 21,
                Height = 16,
                Objects = new[] { 8, 9, 10, 11, 12 }
                    .Select(x => new KeyValuePair<LevelObject, int[]>(new LevelObject("0 Block_Solid"), new[] { x, 7 }))
                    .Append(new KeyValuePair<LevelObject, int[]>(new LevelObject("1 Entity_Player"), new[] { 9, 8 }))
                    .Append(new KeyValuePair<LevelObject, int[]>(new LevelObject("2 Entity_Goal"), new[] { 12, 8 }))
                    .ToArray()
            };

            // CurrentLevel is set before the scene loads, since the assertions expect its contents
            // in the grid once loading is done.
            LoadScene("Level_Editor");
            Engine.Step(300);

            Assert.Empty(Errors);
            var grid = GameObject.Find("Grid_Editor").GetComponent<Grid>();
            Assert.Same(grid, LevelEditor.Instance.Grid);
            // The player at (9, 8) and the goal at (12, 8) stand one row above the solid row at y
            // 7.
            Assert.True(grid.GetCellAt(new Vector2(9, 8)).IsBlockType(BlockType.Player, ContentLayer.Blocks));
            Assert.True(grid.GetCellAt(new Vector2(12, 8)).IsBlockType(BlockType.Goal, ContentLayer.Blocks));
            // The objects tagged Player and Finish must be children of the editor grid's
            // transform.
            Assert.Equal(grid.transform, GameObject.FindWithTag("Player").transform.parent);
            Assert.Equal(grid.transform, GameObject.FindWithTag("Finish").transform.parent);
        }
    }
}
