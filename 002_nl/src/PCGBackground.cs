/*
 * Drives a background camera along endless random spline loops over a grid. Init waits for the
 * grid, keeps it and this object across scene loads, lifts the grid to y 1000 and starts
 * MoveCamera, whose tween starts it again when it completes. ActionHide cancels that tween and
 * ActionShow starts a new one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;
using Grid = nl.SOLLETIX.FlippedOut.LevelObjects.Grid;

public class PCGBackground : SingletonBehaviour<PCGBackground>
{
    private Grid grid;
    private Transform tf_Camera;

    [SerializeField] private GameObject backgroundPrefab;

    [SerializeField] private GameObject uiBackground;
    [SerializeField] private GameObject pcgBackground;

    [SerializeField] private int pathCount = 15;
    /// <summary>
    /// At 5, a 10-unit segment adds 2 seconds to the loop.
    /// </summary>
    [SerializeField] private float speedDiv = 5.0f;
    [SerializeField] private float travelDistance = 2.5f;

    private float time;

    void Start()
    {
        pcgBackground = Instantiate(backgroundPrefab);

        StartCoroutine(Init());
    }

    void MoveCamera()
    {
        List<Vector3> path = new List<Vector3>();
        time = 0;
        for (int i = 0; i < pathCount; ++i)
        {
            path.Add(RandomCameraPosition());
            if (path.Count > 1)
            {
                time += Vector3.Distance(path[i], path[i-1]) / speedDiv;
            }
        }
        // Closing the loop makes each cycle end where it began.
        path.Add(path[0]);

        time += Vector3.Distance(path[pathCount - 1], path[0]) / speedDiv;

        LeanTween.moveSpline(tf_Camera.gameObject, path.ToArray(), time).setOnUpdate(f =>
         {
         }).setOnComplete(() =>
         {
             MoveCamera();
         });
    }

    Vector3 RandomCameraPosition()
    {
        // Example: with the camera at y 1001 and travelDistance 2.5, y is drawn from 998.5 to
        // 1003.5, then clamped to 1000 or more, the grid's lifted base.
        float x = Mathf.Clamp(Random.Range(tf_Camera.position.x - travelDistance, tf_Camera.position.x + travelDistance), 0, grid.Width);
        float y = Mathf.Clamp(Random.Range(tf_Camera.position.y - travelDistance, tf_Camera.position.y + travelDistance), 1000, 1000+grid.Height);
        return new Vector3(x, y, -10.0f);
    }

    IEnumerator Init()
    {
        GameObject go = null;
        // The yield runs even after the object is found, so at least one frame passes.
        while(go == null)
        {
            go = GameObject.Find("Grid_Background");
            yield return new WaitForEndOfFrame();
        }
        grid = go.GetComponent<Grid>();
        tf_Camera = GameObject.Find("PCGBackground Camera").transform;

        go.transform.SetParent(pcgBackground.transform);
        DontDestroyOnLoad(pcgBackground);
        DontDestroyOnLoad(gameObject);

        Destroy(GameObject.Find("LevelLoader"));

        grid.transform.position = new Vector3(0, 1000);   

        // Must come after the lookups, since RandomCameraPosition reads grid and tf_Camera.
        MoveCamera();
    }

    public void ActionShow()
    {
        // Requires Init to have finished, or grid and tf_Camera are still null.
        pcgBackground.SetActive(true);
        grid.gameObject.SetActive(true);
        tf_Camera.gameObject.SetActive(true);
        MoveCamera();
    }

    public void ActionHide()
    {
        pcgBackground.SetActive(false);
        grid.gameObject.SetActive(false);
        tf_Camera.gameObject.SetActive(false);
        // Without cancelling, onComplete would start another loop.
        LeanTween.cancel(tf_Camera.gameObject);
    }

    public void ActionDestroy()
    {
        if (grid != null)
        {
            Destroy(grid.gameObject);
        }
        if (pcgBackground != null)
        {
            Destroy(pcgBackground);
        }
        Destroy(gameObject);
    }
}
