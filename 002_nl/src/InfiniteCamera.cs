/*
 * Shows the level through a render camera whose RenderTexture is drawn on a RawImage, and follows
 * the player by scrolling the image's uvRect instead of the camera, so on axes left in Repeat wrap
 * mode the level tiles endlessly. EInit waits for the grid, derives a zoom from its size, builds
 * camera and textures and places copies of edge cells and of the player one grid length away so
 * wrapped content looks continuous. Each Update rebuilds boundary blocks after a flip, moves the
 * uvRect toward a look-ahead point shifted by any one-finger drag, places the player copies and
 * applies pinch or reset zoom. The clamp and limit flags are read during EInit, so they must be
 * set before it runs.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Flipped_Out.Scripts.UI;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using nl.SOLLETIX.Utils.Behaviours;
using Grid = nl.SOLLETIX.FlippedOut.LevelObjects.Grid;

public class InfiniteCamera : SingletonBehaviour<InfiniteCamera>
{
    [Header("Settings")]
    private int borderSize=1;
    #region Properties

    private float screenRatio { get { return Screen.width / Screen.height; } }
    /// <summary>
    /// Fraction of the render texture's width shown through the uvRect. Example: 16 cells × 100 px
    /// over a 2000 px wide texture (20 columns) at zoom 1 gives 0.8; at zoom 0.5 it gives 1.6, so
    /// more than one copy of the level shows and Repeat wrapping fills the rest. A larger zoom
    /// shows fewer cells.
    /// </summary>
    private float rectWidth { get { return AmountofCellinView * PixelPerCell / renderTexture.width / zoom; } }

    /// <summary>
    /// Same rule for height: 16 × 100 over a 1200 px tall texture at zoom 1 gives about 1.33.
    /// </summary>
    private float rectHeight { get { return AmountofCellinView * PixelPerCell / renderTexture.height / zoom; } }

    #endregion

    #region Fields

    // References
    [Header("References")]
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private GameObject fakeWarpPrefab;

    [SerializeField]
    private GameObject levelLimit;

    /// <summary>
    /// Camera on this object that renders the grid into renderTexture; fetched in EInit.
    /// </summary>
    private Camera RenderCam;
    /// <summary>
    /// Target of RenderCam with one PixelPerCell square per cell; recreated on each init and
    /// released in OnDestroy.
    /// </summary>
    private RenderTexture renderTexture;

    /// <summary>
    /// Gates Update; false until EInit has finished, and again after Reset or OnDestroy.
    /// </summary>
    private bool init = false;
    /// <summary>
    /// The player object; while it is missing, Update stops after the boundary-block step.
    /// </summary>
    private GameObject target;
    /// <summary>
    /// Resting zoom derived from the grid size in EInit; ResetZoom eases zoom back to it.
    /// </summary>
    private float levelZoom;

    /// <summary>
    /// Bottom-left corner of the last uvRect in render-texture units; it can leave 0..1 because
    /// wrapping repeats the texture, and GetClosestDisplay keeps each new target near it.
    /// </summary>
    private Vector2 previousPosition;
    private Vector2 previousVelocity = Vector2.zero;

    /// <summary>
    /// Player copies placed one grid width (X) or height (Y) away; they stay null on a clamped
    /// axis.
    /// </summary>
    private WarpShadow fakeWarpX = null;
    private WarpShadow fakeWarpY = null;

    private PlatformerEntityManager playerController;
    /// <summary>
    /// Objects destroyed on Reset and re-init: copies of edge cells and the level limit bars.
    /// </summary>
    private List<GameObject> currentCellContentCopies = new List<GameObject>();

    /// <summary>
    /// True while a one-finger drag that began off the UI is active; previousClickPos is where it
    /// began, currentClickPos where it is now.
    /// </summary>
    private bool isClick = false;
    private Vector2 previousClickPos;
    private Vector2 currentClickPos;
    /// <summary>
    /// Look-ahead offset eased toward the player's direction; offsetVelocity is SmoothDamp's state
    /// and must persist between frames.
    /// </summary>
    private Vector2 currentOffset;
    private Vector2 offsetVelocity;
    /// <summary>
    /// Set while a drag moves; blocks pinch zoom until the touch ends.
    /// </summary>
    private bool isMoveByUser = false;


    #region cameraShake

    /// <summary>
    /// Written by the Shake tween through SetShakeValue.
    /// </summary>
    private float shakeValue = 0f;

    #endregion
    /// <summary>
    /// Set by EndLevelZoom and cleared in EInit; with no pinch active, Update then calls Zoom(10)
    /// each frame instead of ResetZoom.
    /// </summary>
    private bool endLevelZoom = false;
    /// <summary>
    /// Flip state the boundary blocks were last built for; GetTarget seeds it negated.
    /// </summary>
    private bool lastFlip = false;
    /// <summary>
    /// When set, that axis clamps instead of wrapping: Clamp wrap mode, bordered texture, boundary
    /// blocks, and no cell or player copies. Nothing in this class clears them, so they persist
    /// across Reset.
    /// </summary>
    private bool IsclampX = false;
    private bool IsclampY = false;
    /// <summary>
    /// Read by CreateLimit during EInit.
    /// </summary>
    private bool AreLevelLimitDisplayed = false;
    /// <summary>
    /// Looked up in Block.Blocks on each access, each time boundary blocks are built.
    /// </summary>
    private GameObject NoGoPrefab
    {
        get
        {
            return Block.Blocks["6 Block_NoGo"].GetPrefab();
        }
    }
    private GameObject HazardPrefab
    {
        get
        {
            return Block.Blocks["3 Block_Hazard"].GetPrefab();
        }
    }
    // Settings
    [SerializeField]
    private float minZoomSize = 0.7f;
    [SerializeField]
    private float maxZoomSize = 1.4f;

    /// <summary>
    /// Range AmountofCellinView is clamped into when an axis is clamped.
    /// </summary>
    [SerializeField]
    private float maxCellInView = 16.0f;
    [SerializeField]
    private float minCellInView = 10.0f;
    /// <summary>
    /// Cells across the view at zoom 1; also converts drag pixels into cells.
    /// </summary>
    [SerializeField]
    private float AmountofCellinView = 16.0f;
    [SerializeField]
    private int PixelPerCell = 100;
    /// <summary>
    /// Largest drag offset, in cells, on each axis.
    /// </summary>
    [SerializeField]
    private int CameraMovementLimit = 5;
    /// <summary>
    /// Minimum per-second follow rate; the player's speed on an axis raises it.
    /// </summary>
    [SerializeField]
    private float CameraLerpSpeed = 4f;
    /// <summary>
    /// Lerp fraction per frame used by both Zoom and ResetZoom.
    /// </summary>
    [SerializeField]
    private float CameraZoomSpeed = 0.1f;
    /// <summary>
    /// Bounds applied in Zoom only.
    /// </summary>
    [SerializeField]
    private float CameraMaxZoom = 2f;
    [SerializeField]
    private float CameraMinZoom = .5f;
    /// <summary>
    /// Zoom change per pixel of pinch, before the CameraZoomSpeed lerp.
    /// </summary>
    [SerializeField]
    private float CameraZoomSensibility = .01f;
    /// <summary>
    /// When false the camera targets the player position with no look-ahead.
    /// </summary>
    [SerializeField]
    private bool UseBetterCamPosition = true;
    [SerializeField]
    [Range(.5f, 2f)]
    private float CameraPlayerSpeedFactor = 1.5f;

    /// <summary>
    /// Downward speed below which downward look-ahead is suppressed.
    /// </summary>
    [SerializeField]
    [Range(0f, 10f)]
    private float CameraPlayerSpeedStart = 5.0f;

    /// <summary>
    /// Divides rectWidth and rectHeight; overwritten by levelZoom in EInit.
    /// </summary>
    [SerializeField]
    private float zoom = .5f;
    /// <summary>
    /// Cleared by Zoom so the view snaps during a pinch; set again when ResetZoom reaches levelZoom
    /// or a drag begins.
    /// </summary>
    private bool UseLerpForCameraMovement = true;



    #endregion

    /// <summary>
    /// Destroys everything parented here (boundary blocks, limit bars) and every tracked copy,
    /// stops Update through init, then reruns EInit. The list isn't cleared here; EInit destroys
    /// and clears it again.
    /// </summary>
    public void Reset()
    {
        foreach(Transform child in transform)
        {
            Destroy(child.gameObject);
        } 
        foreach(GameObject obj in currentCellContentCopies)
        {
            Destroy(obj); 
        }
        init = false;
        StartCoroutine(EInit());
    }

    /// <summary>
    /// Camera movement runs before the player copies are placed, and the zoom chosen here changes
    /// the rect size from the next frame on.
    /// </summary>
    private void Update()
    {
        if (init)
        {
            SetBoundaryBlocks();
            if (!target)
                return;

            FakeCamMovement(GetCameraTargetPoint());
            FakeSpriteWarp();

            // NegativeInfinity means no pinch this frame.
            float zoomValue = ZoomUsingPinch();
            if (zoomValue != float.NegativeInfinity)
            {
                Zoom(zoomValue);
            }
            else if (endLevelZoom)
            {
                Zoom(10);//set aside for level end zoom out
            }
            else
            {
                ResetZoom();
            }
        }
    }

    private Texture2D texture;
    /// <summary>
    /// Releases the render texture's GPU memory and stops Update before the singleton base cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        if (renderTexture != null)
        {
            renderTexture.Release();
            init = false;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// While no pinch is active, zoom then rises 0.01 per frame (10 × 0.01 × 0.1) up to
    /// CameraMaxZoom, until the next init.
    /// </summary>
    public void EndLevelZoom() {
        endLevelZoom = true;
    }

    #region Methods

    /// <summary>
    /// Shifts renderPos by whole texture lengths so it lies within half a length of
    /// previousPosition; with Repeat wrapping the shifted rect shows the same image, so the follow
    /// lerp never sweeps across the level. Example: previous x 3.2, target 0.3: round(2.9) = 3,
    /// result 3.3.
    /// </summary>
    public Vector2 GetClosestDisplay(Vector2 renderPos)
    {
        float toMoveX = (int)Mathf.Round(previousPosition.x - renderPos.x);
        float toMoveY = (int)Mathf.Round(previousPosition.y - renderPos.y);
        return new Vector2(renderPos.x + toMoveX, renderPos.y + toMoveY);
    }

    #region images effects

    public void Shake(int distance)
    {
        //distance of camera movement limited to 3 cells
        distance = distance > 3 ? 3 : distance;
        // Amplitude scales with rectWidth: at 0.8, distance 3 gives 3 × 0.8 / 600 ≈ 0.004, tweened
        // from −0.004 to 0.004 in 0.05 s and ping-ponged twice into shakeValue.
        float coefRenderMovementValue = (rectWidth / 600f);
        float offSetDistance = distance * coefRenderMovementValue;
        LeanTween.value(gameObject, SetShakeValue, -offSetDistance, offSetDistance, 0.05f).setLoopPingPong(2);
    }

    #endregion

    #region clampingAToImageBorder
    /// <summary>
    /// Takes effect only if set before EInit runs.
    /// </summary>
    public void ClampOnXAxis()
    {
        IsclampX = true;
    }
    public void ClampOnYAxis()
    {
        IsclampY = true;
    }
    #endregion

    /// <summary>
    /// Takes effect only if set before EInit reaches CreateLimit.
    /// </summary>
    public void DisplayLevelLimits()
    {
        AreLevelLimitDisplayed = true;
    }

    #endregion

    #region Private methods

    #region Camera rendering
    /// <summary>
    /// Lets ClampTexture apply its one-time x override only once.
    /// </summary>
    private bool centeredRenderTexture = false;

    /// <summary>
    /// Started from Reset; waits for a ready GameController and a grid because everything below
    /// reads grid sizes.
    /// </summary>
    private IEnumerator EInit()
    {
        // Wait for the grid to be created and intializes the entity manager
        yield return new WaitUntil(() => GameController.Instance.ReadyToStart && grid != null);
        endLevelZoom = false;
        RenderCam = GetComponent<Camera>();

        //Apply zoom depending on the map size
        float biggestAxis = Mathf.Max(grid.Width, grid.Height);
        float smallestAxis = Mathf.Min(grid.Width, grid.Height);
        // With min 0.7 and max 1.4: smallest side 8 gives 1.4 − 0.5 × 0.5 = 1.15; 16 gives 0.9; 32
        // gives 0.4, raised to the 0.7 floor. Bigger levels thus show more cells.
        levelZoom = Mathf.Max(minZoomSize, maxZoomSize - (smallestAxis / 16) * ((maxZoomSize - minZoomSize) / maxZoomSize));
        zoom = levelZoom;

        //define the move speed of the camera pending on cell in view
        if (IsclampX || IsclampY)
        {
            // Example: a 20 × 12 grid sets 20, clamped to 16; an 8 × 6 grid sets 8, raised to 10.
            // Without clamping the serialized value stays.
            AmountofCellinView = biggestAxis;
            AmountofCellinView = Mathf.Clamp(AmountofCellinView, minCellInView, maxCellInView);
        }

        // Camera first, since SetUpRenderTexture assigns RenderCam.targetTexture; GetTarget
        // follows the texture because rectWidth divides by its size.
        SetUpRenderCamera();
        SetUpRenderTexture();

        GetTarget();

        // Copies from an earlier init are destroyed before new ones are made.
        foreach (GameObject instanceCopy in currentCellContentCopies)
        {
            Destroy(instanceCopy);
        }
        currentCellContentCopies.Clear();
        SetFakeCells();

        CreateLimit();

        init = true;
    }

    private void SetUpRenderCamera()
    {
        RenderCam.ResetAspect();

        // Centres the camera on the grid: cells sit at multiples of TileSize, so a 20-wide grid
        // with TileSize 1 gives x = 10 − 0.5 = 9.5. The orthographic size is half the grid height
        // in world units, so the full height fits.
        RenderCam.transform.position =
            new Vector3(
                (grid.Width / 2f) * grid.TileSize - grid.TileSize / 2f,
                (grid.Height / 2f) * grid.TileSize - grid.TileSize / 2f,
                RenderCam.transform.position.z);
        RenderCam.orthographicSize = (grid.Height/ 2f) * grid.TileSize;
    }

    private void SetUpRenderTexture()
    {
        // The textures of an earlier init are freed before new ones are made.
        Destroy(renderTexture);
        Destroy(texture);
        // Create a new rendertexture
        renderTexture = new RenderTexture(grid.Width * PixelPerCell, grid.Height * PixelPerCell, 24);
        // Repeat lets the uvRect tile the level endlessly on that axis; Clamp stops it at the
        // edge.
        renderTexture.wrapModeU = IsclampX ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
        renderTexture.wrapModeV = IsclampY ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
        RenderCam.targetTexture = renderTexture;
        // With a clamped axis the RawImage shows a separate black texture, larger by borderSize
        // cells on both ends of each clamped axis; FakeCamMovement copies the render into its
        // middle each frame. Example: 2000 px clamped on X becomes 2200.
        if (IsclampY || IsclampX)
        {
            int textureWidth = renderTexture.width + (IsclampX ? borderSize * 2 * PixelPerCell : 0);
            int textureHeight = renderTexture.height + (IsclampY ? borderSize * 2 * PixelPerCell : 0);
            texture = new Texture2D(textureWidth, textureHeight, TextureFormat.RGBA32, false);
            texture.wrapModeU = IsclampX ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
            texture.wrapModeV = IsclampY ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;

            Color32[] blackPixels = new Color32[textureWidth * textureHeight];

            for (int i = 0; i < blackPixels.Length; i++)
            {
                blackPixels[i] = Color.black;
            }

            texture.SetPixels32(blackPixels);
            texture.Apply();


            image.texture = texture;
        }
        else
        {
            image.texture = renderTexture;
        }
        // A square of the longer screen side, e.g. 1920 × 1920 on a 1920 × 1080 screen, so the
        // image covers both screen axes.
        int greaterAxis = Screen.height > Screen.width ? Screen.height : Screen.width;
        image.rectTransform.sizeDelta = new Vector2(greaterAxis, greaterAxis);
        image.color = Color.white;

    }


    #endregion

    #region Camera Warp Methods

    /// <summary>
    /// Leaves target null when no player exists, so Update skips movement. previousPosition gets a
    /// rough render-space start so the first follow lerp begins near the player.
    /// </summary>
    private void GetTarget()
    {
        playerController = FindObjectOfType<PlatformerEntityManager>();
        if (!playerController) 
            return;
        
        lastFlip = !playerController.IsUpsideDown;
        target = playerController.gameObject;
        previousPosition = new Vector2(
            (target.transform.position.x / (grid.Width + (grid.TileSize / 2f))) - rectWidth / 2, //worldToRender.x
            (target.transform.position.y / (grid.Height + (grid.TileSize / 2f))) - rectHeight / 2); //worldToRender.y
        CreateTargetCopy();
    }

    /// <summary>Creates the copy of the player gameObject</summary>
    private void CreateTargetCopy() 
    {
        // Nothing is created when both axes are clamped. Slot 0 holds the X copy and slot 1 the Y
        // copy; filled slots are reused, so copies survive Reset, and the slot of a clamped axis
        // is skipped.
        if (!IsclampX || !IsclampY)
        {
            //create a fake player and setting its animator's animator controller onto it
            for (int i = 0; i < playerController.FakeWarpPlayers.Length; i++)
            {
                if (playerController.FakeWarpPlayers[i] != null || (IsclampX && i == 0) || (IsclampY && i == 1))
                    continue;

                playerController.FakeWarpPlayers[i] = Instantiate(fakeWarpPrefab);
                // Both children of the copy take the controller of the first Animator found under
                // the player.
                playerController.FakeWarpPlayers[i].transform.GetChild(0).GetComponent<Animator>().runtimeAnimatorController =
               playerController.GetComponentInChildren<Animator>().runtimeAnimatorController;
                playerController.FakeWarpPlayers[i].transform.GetChild(1).GetComponent<Animator>().runtimeAnimatorController =
               playerController.GetComponentInChildren<Animator>().runtimeAnimatorController;
            }
            if (!IsclampX)
            {
                //used to update visual of the shadow
                fakeWarpX = playerController.FakeWarpPlayers[0].GetComponent<WarpShadow>();
                // Moved to this object's parent so Reset's child cleanup doesn't destroy it.
                fakeWarpX.transform.parent = transform.parent;
            }
            if (!IsclampY)
            {
                fakeWarpY = playerController.FakeWarpPlayers[1].GetComponent<WarpShadow>();
                fakeWarpY.transform.parent = transform.parent;
            }
        }
    }


    //takes the closest fake copy based on the worldPos
    private void FakeSpriteWarp()
    {
        // Child 1 of the player is its shadow; its offset from the player is mirrored onto the
        // copies.
        Vector3 playerPos = target.transform.position;
        //defines distance between sprite renderer and its shadow
        Vector3 shadowSrDist = target.transform.GetChild(1).position - playerPos;

        float magnitude = shadowSrDist.magnitude;
        //calculates if fake warp need to warp on x
        if (fakeWarpX != null)
        {
            // The copy goes on the far side of the grid centre, one grid width away: 20-wide grid,
            // TileSize 1, centre 9.5, player x 3 puts the copy at 23, player x 15 at −5. Whichever
            // edge the view crosses, the copy shows the player there.
            if (playerPos.x < GridCenter.x)
            {
                fakeWarpX.transform.position = new Vector2(
                    playerPos.x + (grid.Width * grid.TileSize),
                    playerPos.y);
            }
            else
            {
                fakeWarpX.transform.position = new Vector2(
                    playerPos.x - (grid.Width * grid.TileSize),
                    playerPos.y);
            }
            fakeWarpX.SetDistance((int)magnitude, shadowSrDist.y, target.transform.eulerAngles.z);
            fakeWarpX.SetFlip(playerController.transform.localScale.x < 0,playerController.IsUpsideDown);
        }
        //calculates if fake warp need to warp on y
        if (fakeWarpY != null)
        {
            // Same rule vertically, using grid height.
            if (playerPos.y < GridCenter.y)
            {
                fakeWarpY.transform.position = new Vector2(
                    playerPos.x,
                    playerPos.y + (grid.Height * grid.TileSize));
            }
            else
            {
                fakeWarpY.transform.position = new Vector2(
                    playerPos.x,
                    playerPos.y - (grid.Height * grid.TileSize));
            }
            fakeWarpY.SetDistance((int)magnitude, shadowSrDist.y, target.transform.eulerAngles.z);
            fakeWarpY.SetFlip(playerController.transform.localScale.x < 0, playerController.IsUpsideDown);
        }
        // Each copy's shadow child sits magnitude below it, or above while the player is upside
        // down; for the X copy this is skipped when RectifyFakeShadow returns true.
        if (!playerController.IsUpsideDown)
        {
            //applies shadow's positions on x and y
            if (fakeWarpX && !fakeWarpX.RectifyFakeShadow(grid.TileSize))
            {
                fakeWarpX.gameObject.transform.GetChild(1).transform.position = new Vector3(
                    fakeWarpX.gameObject.transform.position.x,
                    fakeWarpX.gameObject.transform.position.y - magnitude,
                    fakeWarpX.gameObject.transform.position.z);
            }
            if (fakeWarpY)
            {
                fakeWarpY.gameObject.transform.GetChild(1).transform.position = new Vector3(
                    fakeWarpY.gameObject.transform.position.x,
                    fakeWarpY.gameObject.transform.position.y - magnitude,
                    fakeWarpY.gameObject.transform.position.z);
            }
        }
        else
        {
            //applies shadow's positions on x and y
            if (fakeWarpX && !fakeWarpX.RectifyFakeShadow(grid.TileSize))
            {
                fakeWarpX.gameObject.transform.GetChild(1).transform.position = new Vector3(
                    fakeWarpX.gameObject.transform.position.x,
                    fakeWarpX.gameObject.transform.position.y + magnitude,
                    fakeWarpX.gameObject.transform.position.z);
            }
            if (fakeWarpY)
            {
                fakeWarpY.gameObject.transform.GetChild(1).transform.position = new Vector3(
                    fakeWarpY.gameObject.transform.position.x,
                    fakeWarpY.gameObject.transform.position.y + magnitude,
                    fakeWarpY.gameObject.transform.position.z);
            }
        }
    }

    private void SetBoundaryBlocks()
    {
        // Only clamped axes get boundary blocks.
        if (!IsclampX && !IsclampY)
        {
            return;
        }
        // True only when the flip state differs from the last rebuild. GetTarget stores lastFlip
        // negated, so the first Update after init always builds the boundary blocks.
        if (playerController && !playerController.IsUpsideDown == lastFlip)
        {
            lastFlip = playerController.IsUpsideDown;
            foreach (Transform child in transform)
            {
                // Wrapped cell copies are parented under their original objects, not this
                // transform; the level limit bars, kept in the same list, are children here.
                // The check guards both so that a flip never destroys them.
                if (child.gameObject == gameObject || currentCellContentCopies.Contains(child.gameObject))
                {
                    continue;
                }
                Destroy(child.gameObject);
            }

            // On a clamped Y axis, the row above the grid (y = Height) and the row below (y = −1)
            // get hidden blocks: NoGo above and Hazard below, swapped while upside down. They are
            // parented here, so the next flip's loop above destroys and rebuilds them.
            for (int i = 0; i < grid.Width; i++)
            {
                if (IsclampY)
                {
                    StartCoroutine(CreateFakeCell(new Vector2(i, grid.Height), null, playerController.IsUpsideDown ? HazardPrefab : NoGoPrefab, false));
                    StartCoroutine(CreateFakeCell(new Vector2(i, -1), null, playerController.IsUpsideDown ? NoGoPrefab : HazardPrefab, false));
                }
            }

            // On a clamped X axis, both side columns (x = Width and x = −1) get hidden NoGo blocks
            // regardless of flip.
            for (int i = 0; i < grid.Height; i++)
            {
                if (IsclampX)
                {
                    StartCoroutine(CreateFakeCell(new Vector2(grid.Width, i), null, NoGoPrefab, false));
                    StartCoroutine(CreateFakeCell(new Vector2(-1, i), null, NoGoPrefab, false));
                }
            }
        }

    }
    /// <summary> Creates copies of the cells located outside of the borders of the grid </summary>
    private void SetFakeCells()
    {
        // On a wrapping Y axis the bottom row (y = 0) is copied just above the grid and the top
        // row just below, so each edge shows what lies across the wrap. Corners beyond the grid
        // get no copy, and copies appear only after their coroutines finish waiting.
        for (int i = 0; i < grid.Width; i++)
        {
            if (!IsclampY)
            {
                Cell c = grid.GetCellAt(new Vector2(i, 0));
                if (ShouldCopyBlock(c))
                {
                    StartCoroutine(CreateFakeCell(new Vector2(i, grid.Height), c));
                }

                c = grid.GetCellAt(new Vector2(i, grid.Height - 1));
                if (ShouldCopyBlock(c))
                {
                    StartCoroutine(CreateFakeCell(new Vector2(i, -1f), c));
                }
            }
        }

        // Same for a wrapping X axis: column 0 is copied to x = Width and the last column to x =
        // −1.
        for (int i = 0; i < grid.Height; i++)
        {
            if (!IsclampX)
            {
                Cell c = grid.GetCellAt(new Vector2(0, i));
                if (ShouldCopyBlock(c))
                {
                    StartCoroutine(CreateFakeCell(new Vector2(grid.Width, i), c));
                }

                c = grid.GetCellAt(new Vector2(grid.Width - 1, i));
                if (ShouldCopyBlock(c))
                {
                    StartCoroutine(CreateFakeCell(new Vector2(-1, i), c));
                }
            }
        }
    }

    private void CreateLimit()
    {
        // Nothing is built without a prefab or when DisplayLevelLimits wasn't called.
        if (levelLimit == null)
            return;

        if (AreLevelLimitDisplayed)
        {
            GameObject rightLimit = Instantiate(levelLimit);
            rightLimit.transform.localScale = new Vector3(.5f, (float)grid.Height, 1);
            // Bars 0.5 thick, centred on each grid edge: with a 20-wide grid and TileSize 1 the
            // right bar sits at 9.5 + 10 = 19.5, between the last column and the first wrapped
            // copy.
            rightLimit.transform.position = GridCenter +new Vector2(grid.Width / 2f, 0);

            GameObject leftLimit = Instantiate(levelLimit);
            leftLimit.transform.localScale = new Vector3(.5f, (float)grid.Height, 1);
            leftLimit.transform.position = GridCenter + new Vector2(-grid.Width / 2f, 0);

            GameObject topLimit = Instantiate(levelLimit);
            topLimit.transform.localScale = new Vector3((float)grid.Width, 0.5f, 1);
            topLimit.transform.position = GridCenter + new Vector2(0, grid.Height / 2f);

            GameObject bottomLimit = Instantiate(levelLimit);
            bottomLimit.transform.localScale = new Vector3((float)grid.Width, 0.5f, 1);
            bottomLimit.transform.position = GridCenter + new Vector2(0, -grid.Height / 2f);

            // Parented here and tracked in the copy list, so flips spare them and Reset destroys
            // them.
            rightLimit.transform.parent = gameObject.transform;
            leftLimit.transform.parent = gameObject.transform;
            topLimit.transform.parent = gameObject.transform;
            bottomLimit.transform.parent = gameObject.transform;
            currentCellContentCopies.AddRange(new[] { rightLimit, leftLimit, topLimit, bottomLimit });
        }
    }

    /// <summary>
    /// creates a copy of the top and the bottom lines of the level
    /// so the camera can warp smoothly on the y axis
    /// </summary>
    /// <param name="position"></param>
    private IEnumerator CreateFakeCell(Vector2 position, Cell c=null, GameObject gameObjectPrefab = null, bool isVisible = true)
    {
        // With a cell, copies its block and decoration objects to position; otherwise spawns
        // gameObjectPrefab there, hidden when isVisible is false.
        GameObject go = null;
        if (c != null)
        {
            if (c.ContentOnBlockLayer != null)
            {
                // Waits until LeanTween has finished moving the original so the copy starts from
                // its settled transform.
                yield return new WaitUntil(() => !LeanTween.isTweening(c.ContentOnBlockLayer.MyObject));
                go = Instantiate(c.ContentOnBlockLayer.MyObject, position, Quaternion.identity);
                // Parented under the original so the copy follows it and is destroyed with it.
                go.transform.parent = c.ContentOnBlockLayer.MyObject.transform;

                if (c.ContentOnBlockLayer.MyObject.tag == "Chaser")
                {
                    go.name = "Fake Chaser Enemy";
                    // The copy keeps the visuals but loses its EnemyBehaviour so it doesn't act on
                    // its own.
                    Destroy(go.GetComponent<EnemyBehaviour>());
                }
                else
                {
                    go.name = "fakeBlock";
                }

                if (c.ContentOnBlockLayer.MyObject.name == "Checkpoint")
                {
                    // Registers the copy with the original so checkpoint and coin logic can update
                    // it too.
                    c.ContentOnBlockLayer.MyObject.GetComponent<CollectibleCheckpoint>().warpFakeCheckpoints.Add(go.GetComponentInChildren<SpriteRenderer>());
                }
                else if (c.ContentOnBlockLayer.MyObject.name == "Collectable")
                {
                    c.ContentOnBlockLayer.MyObject.GetComponent<CollectibleCoin>().warpFakeCoins.Add(go.gameObject);
                }

                go.transform.rotation = c.ContentOnBlockLayer.MyObject.transform.rotation;
                currentCellContentCopies.Add(go);
            }
            if (c.ContentOnDecorationLayer != null && c.ContentOnDecorationLayer.MyObject != null)
            {
                Vector3 dim = c.ContentOnDecorationLayer.MyObject.GetComponentInChildren<SpriteRenderer>().sprite.bounds.size;
                // Only decorations whose sprite bounds are at most 2 × 2 units are copied.
                if (dim.x <= 2 && dim.y <= 2)
                {
                    yield return new WaitUntil(() => !LeanTween.isTweening(c.ContentOnDecorationLayer.MyObject));
                    go = Instantiate(c.ContentOnDecorationLayer.MyObject, position, Quaternion.identity);
                    go.transform.parent = c.ContentOnDecorationLayer.MyObject.transform;
                    go.name = "fakeDecoration";
                    SpriteRenderer copyRenderer = go.GetComponent<SpriteRenderer>();
                    if (copyRenderer != null)
                    {
                        // Copies the original's tint when the copy has a SpriteRenderer at its
                        // root.
                        copyRenderer.color = c.ContentOnDecorationLayer.MyObject.GetComponent<SpriteRenderer>().color;
                    }
                    go.transform.rotation = c.ContentOnDecorationLayer.MyObject.transform.rotation;
                }
                currentCellContentCopies.Add(go);
            }
        }
        else if (gameObjectPrefab != null)
        {
            go = Instantiate(gameObjectPrefab, position, Quaternion.identity);

            if (!isVisible)
            {
                go.GetComponent<SpriteRenderer>().enabled = false;
            }

            // Parented here, unlike cell copies, so SetBoundaryBlocks' loop and Reset destroy
            // these.
            go.transform.parent = gameObject.transform;

            if (gameObjectPrefab.tag == "Enemy")
            {
                go.name = "Enemy";
            }
            else
            {
                go.name = "fakeBlock";
            }
        }
    }

    /// <summary>
    /// Check if the cell should be copied bu basically checking
    /// if the cell is not waypoint or don't contain a nogo/start position/exit/clouditem
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    private bool ShouldCopyBlock(Cell c)
    {
        if (c == null)
            return false;
        if (c.ContentOnBlockLayer == null && c.ContentOnDecorationLayer == null)
            return false;
        if (c.ContentOnModifierLayer != null && c.ContentOnModifierLayer.tileString == "8 Modifier_Waypoint")
            return false;
        // The block's own shouldBeCopied flag decides; a cell holding only a decoration reaches
        // the final true.
        if (c.ContentOnBlockLayer != null)
            return c.ContentOnBlockLayer.blockData.shouldBeCopied;
        return true;
    }
    #endregion

    #region zooming and moving camera
    /// <summary>
    /// Maps a world position to render-texture units, with the grid's world limits at 0 and 1;
    /// FakeCamMovement uses it for uvRect positions.
    /// </summary>
    private Vector2 WorldToRender(Vector2 worldPosition)
    {
        float x = CustomUtils.Remap(worldPosition.x, grid.WorldLimitMinX, grid.WorldLimitMaxX, 0f, 1f);
        float y = CustomUtils.Remap(worldPosition.y, grid.WorldLimitMinY, grid.WorldLimitMaxY, 0f, 1f);
        return new Vector2(x, y);
    }

    private Vector2 RenderToWorld(Vector2 renderPosition)
    {
        float x = CustomUtils.Remap(renderPosition.x, 0f, 1f, grid.WorldLimitMinX, grid.WorldLimitMaxX);
        float y = CustomUtils.Remap(renderPosition.y, 0f, 1f, grid.WorldLimitMinY-0.5f, grid.WorldLimitMaxY);
        return new Vector2(x, y);
    }

    /// <summary>
    /// Returns how many pixels the two-finger distance grew this frame, positive when spreading:
    /// fingers 200 px apart last frame and 230 now give 30. NegativeInfinity signals no pinch: not
    /// exactly two touches, a touch over UI, or a drag under way.
    /// </summary>
    private float ZoomUsingPinch()
    {
        if (Input.touchCount.Equals(2))
        {
            if (!(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
            {
                if (!(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(1).fingerId)) && !isMoveByUser)
                {
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    float currentMag = (touchZero.position - touchOne.position).magnitude;
                    float prevMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;

                    // Cancels any drag so its offset doesn't mix with the pinch.
                    isClick = false;
                    return currentMag - prevMag;
                }
            }
        }
        return float.NegativeInfinity;
    }

    private void Zoom(float zoomValue)
    {
        UseLerpForCameraMovement = false;
        // The lerp keeps a tenth of the step: zoomValue 30 with sensibility 0.01 adds 0.03, then
        // the result is clamped to 0.5..2.
        zoom = Mathf.Lerp(zoom, zoom + zoomValue * CameraZoomSensibility, CameraZoomSpeed);
        zoom = zoom > CameraMaxZoom ? CameraMaxZoom : zoom;
        zoom = zoom < CameraMinZoom ? CameraMinZoom : zoom;
    }

    /// <summary>
    /// Eases zoom 10% per frame toward levelZoom and snaps once within 0.01, which also re-enables
    /// the follow lerp. Example: zoom 1.2, level 0.9: 1.17, then 1.143.
    /// </summary>
    private void ResetZoom()
    {
        if (zoom != levelZoom)
        {
            zoom = Mathf.Lerp(zoom, levelZoom, CameraZoomSpeed);
            if (Mathf.Abs(zoom - levelZoom) < 0.01f)
            {
                zoom = levelZoom;
                UseLerpForCameraMovement = true;
            }
        }
    }

    /// <summary>
    /// Drag tracking uses touch phases but reads Input.mousePosition. The offset is the total drag
    /// since the touch began, converted to cells: 1080 px width and 16 cells give 67.5 px per cell,
    /// so a 270 px drag is 4 cells, clamped to ±CameraMovementLimit.
    /// </summary>
    private Vector2 GetCameraTargetPoint()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (!(EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))
                {
                    isClick = true;

                    previousClickPos = Input.mousePosition;
                    currentClickPos = previousClickPos;
                    UseLerpForCameraMovement = true;
                }
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved && isClick)
            {
                currentClickPos = Input.mousePosition;
                isMoveByUser = true;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended && isClick)
            {
                isClick = false;
                isMoveByUser = false;
            }
        }
        Vector2 result = Vector2.zero;
        if (isClick)
        {
            result = currentClickPos / (Screen.width / AmountofCellinView) - previousClickPos / (Screen.width / AmountofCellinView);
            result = new Vector2(result.x > CameraMovementLimit ? CameraMovementLimit : result.x, result.y > CameraMovementLimit ? CameraMovementLimit : result.y);
            result = new Vector2(result.x < -CameraMovementLimit ? -CameraMovementLimit : result.x, result.y < -CameraMovementLimit ? -CameraMovementLimit : result.y);
        }


        Vector2 v = GetBestCameraTargetPoint();
        // Subtracted so the level follows the finger; when the touch ends isClick clears, the
        // offset drops to zero and the view eases back.
        return v - result;
    }

    /// <summary>
    /// Player position plus a look-ahead offset toward its motion, each direction axis capped at ±1
    /// unit.
    /// </summary>
    private Vector2 GetBestCameraTargetPoint()
    {
        if (!UseBetterCamPosition)
            return target.transform.position;
        Vector2 playerVelocity = playerController ? playerController.Velocity : Vector2.zero;
        Vector2 dirVector = playerVelocity;
        dirVector.x = Mathf.Clamp(dirVector.x, -1, 1);
        dirVector.y = Mathf.Clamp(dirVector.y, -1, 1);

        // Slow downward motion doesn't pull the view down; falling faster than
        // CameraPlayerSpeedStart does.
        if (dirVector.y < 0 && Mathf.Abs(playerVelocity.y) < CameraPlayerSpeedStart)
        {
            dirVector.y = 0;
        }
        // 0.5 s smoothing, max speed twice the player speed. Example: velocity (8, −3) gives
        // direction (1, −1), y zeroed since 3 < 5, so the offset eases toward (1, 0) at up to
        // about 17 units/s. While the player stands still the max speed is 0, so the offset holds.
        currentOffset = Vector2.SmoothDamp(currentOffset, dirVector, ref offsetVelocity, .5f, playerVelocity.magnitude * 2, Time.deltaTime);

        return (Vector2)target.transform.position + currentOffset;
    }

    /// <summary>
    /// Keeps the rect inside 0..1 on clamped axes by shifting, not resizing: x −0.1 becomes 0; x
    /// 0.5 with width 0.8 ends at 1.3 and becomes 0.2. On the first call with X clamped, x is then
    /// set to a fixed value once.
    /// </summary>
    private Rect ClampTexture(Rect rect)
    {
        Rect r = rect;

        if (IsclampX)
        {
            if (r.min.x < 0f)
            {
                r.position = new Vector2(0, r.position.y);
            }
            if (r.max.x > 1f)
            {
                r.position = new Vector2(1 - r.width, r.position.y);
            }
        }
        if (IsclampY)
        {
            if (r.min.y < 0f)
            {
                r.position = new Vector2(r.position.x, 0);
            }
            if (r.max.y > 1f)
            {
                r.position = new Vector2(r.position.x, 1 - r.height);
            }
        }
        if (IsclampX && !centeredRenderTexture)
        {
            r.x = -0.06f;
            centeredRenderTexture = true;
        }
        return r;
    }

    /// <summary>
    /// Calculate and do the render texture movement 
    /// </summary>
    /// <param name="position"></param>
    private void FakeCamMovement(Vector2 position)
    {
        // Target in render units, shifted by half the rect to become its corner, then moved to the
        // wrapped copy nearest the last corner.
        Vector2 renderPos = WorldToRender(position);
        renderPos = new Vector2(renderPos.x - rectWidth / 2, renderPos.y - rectHeight / 2);
        renderPos = GetClosestDisplay(renderPos);
        if (UseLerpForCameraMovement)
        {
            // The factor is the larger of CameraLerpSpeed and the player's speed on that axis,
            // times frame time: at 60 fps, 4 gives about 0.067 per frame while 12 units/s gives
            // 0.2, so fast motion is followed more tightly.
            renderPos.x = Mathf.Lerp(previousPosition.x ,renderPos.x, Mathf.Max(CameraLerpSpeed, Mathf.Abs(playerController.Velocity.x)) * Time.deltaTime);
            renderPos.y = Mathf.Lerp(previousPosition.y ,renderPos.y, Mathf.Max(CameraLerpSpeed, Mathf.Abs(playerController.Velocity.y)) * Time.deltaTime);
        }
        Rect rect = new Rect(renderPos.x, renderPos.y, rectWidth, rectHeight);

        image.uvRect = rect;

        // Only present with a clamped axis: the render is copied in, offset one border on each
        // clamped axis so black margins remain around it.
        if (texture)
        {
            Graphics.CopyTexture(renderTexture, 0, 0, 0, 0, renderTexture.width, renderTexture.height, texture, 0, 0, IsclampX? borderSize * PixelPerCell : 0, IsclampY? borderSize * PixelPerCell : 0);
        }
        // Saved after the lerp, so the next frame lerps from what is on screen.
        previousPosition = new Vector2(rect.x, rect.y);
    }

    #endregion

    private void SetShakeValue(float value)
    {
        shakeValue = value;
    }
    #region getter

    /// <summary>
    /// Same centre as the render camera position in SetUpRenderCamera.
    /// </summary>
    private Vector2 GridCenter
    {
        get
        {
            return new Vector2(
                (grid.Width / 2f) * grid.TileSize - grid.TileSize / 2f,
                (grid.Height / 2f) * grid.TileSize - grid.TileSize / 2f);
        }
    }

    /// <summary>
    /// Read from GameController on every access, so after a level change all code here sees the new
    /// grid.
    /// </summary>
    private Grid grid
    {
        get { return GameController.Instance.LevelGrid; }
    }
    #endregion

    #endregion

}
