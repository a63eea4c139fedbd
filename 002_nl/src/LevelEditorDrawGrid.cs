using UnityEngine;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.Utils.Behaviours;

public class LevelEditorDrawGrid : MonoBehaviour
{
    private static Material lineMaterial;

    /// <summary>
    /// Read on every frame from the LevelEditor singleton, so the grid follows the level that is
    /// currently loaded.
    /// </summary>
    private nl.SOLLETIX.FlippedOut.LevelObjects.Grid grid => SingletonBehaviour<LevelEditor>.Instance.Grid;

    private void Start()
    {
        // The material is kept across loads of the editor scene, so it is made only once.
        if (lineMaterial)
        {
            return;
        }
        // Unity has a built-in shader that is useful for drawing
        // simple colored things.
        Shader shader = Shader.Find("Hidden/Internal-Colored");
        Material mat = new Material(shader);
        mat.hideFlags = HideFlags.HideAndDontSave;
        lineMaterial = mat;
    }

    /// <summary>
    /// Called after the camera renders, so the GL lines are drawn on top of the level.
    /// </summary>
    void OnPostRender()
    {
        if (SingletonBehaviour<LevelEditor>.Instance == null) return;
        // Draws only while editing, with the grid shown and not switched off.
        if (SingletonBehaviour<LevelEditor>.Instance.IsEditing && SingletonBehaviour<LevelEditor>.Instance.ShowGrid && !SingletonBehaviour<LevelEditor>.Instance.GridOff)
        {
            DrawGrid();
        }
    }
    void DrawGrid()
    {
        // don't draw while transitioning between levels
        if (AutoFade.Fading) return;

        lineMaterial.SetPass(0);

        GL.Begin(GL.LINES);

        // Height + 1 horizontal lines, offset by half a cell so that cell centres fall on integer
        // coordinates. For example, a height of 3 gives lines at y = -0.5, 0.5, 1.5 and 2.5.
        for (int i = 0; i <= grid.Height; i++)
        {
            GL.Vertex3(-0.5f, i - 0.5f, 0);
            GL.Vertex3(grid.Width - 0.5f, i - 0.5f, 0);
        }

        for (int i = 0; i <= grid.Width; i++)
        {
            GL.Vertex3(i - 0.5f, -0.5f, 0);
            GL.Vertex3(i - 0.5f, grid.Height - 0.5f, 0);
        }

        GL.End();
    }
}
