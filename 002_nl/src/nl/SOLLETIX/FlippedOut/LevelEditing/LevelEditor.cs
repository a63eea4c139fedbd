using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Flipped_Out.Scripts.General;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.LevelEditing;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.Utils.Containers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace nl.SOLLETIX.FlippedOut.LevelEditing
{
    /// <summary>
    /// LevelEditor is the main class responsible for handling user input and editing the level.
    /// </summary>
    public class LevelEditor : SingletonBehaviour<LevelEditor>
    {
        /// <summary>
        /// Represents the current editing mode the user is in.
        /// When Adding, sets the tile at the clicked grid position to the content.
        /// When Removing, makes the clicked grid position's tile to null.
        /// </summary>
        public enum EditorMode
        {
            Adding, MovingObject, Removing, Rotating
        }

        [SerializeField]
        private Texture2D spriteSheet;

        [SerializeField]
        private UILevelEditorMain editorUI;

        [SerializeField]
        private int undoListMaxSize = 20;

        /// <summary>
        /// Time for how long the cursor needs to be at a position in order for a movement to occur.
        /// </summary>
        [SerializeField]
        private float movementTimeOut = 0.5f;
        private readonly List<int> savedSortingOrders = new List<int>();

        public static bool SavedLevel = false;

        private List<LevelObject> selectedObjects = new List<LevelObject>();
        /// <summary>
        /// Saves the level every X amount of clicks
        /// </summary>
        readonly int saveAfterNumberOfClicks = 20;
        public bool clickedExit = false;
        private int selectedBackground = 0;
        private int selectedMidground = 0;

        /// <summary>
        /// Used for remembering last Added Object when continuing from MovingObject mode.
        /// </summary>
        private readonly Dictionary<ContentType, Block> recentAddObject = new Dictionary<ContentType, Block>();

        /// <summary>
        /// The offset (in tiles) that the editor will use for tile Addition / Removal operations.
        /// </summary>
        [SerializeField]
        private int brushSize = 0;

        /// <summary>
        /// A list of cells that have been altered since the last MouseDown call
        /// </summary>
        private readonly List<KeyValuePair<Cell, Vector2>> changedCells = new List<KeyValuePair<Cell, Vector2>>();

        /// <summary>
        /// Gets or sets the current level's grid.
        /// The editor assumes that any grid given through this property is an empty grid, filled with nothing but air.
        /// </summary>
        public Grid Grid { get; private set; }
        private UndoManager undoManager;

        /// <summary>
        /// The groups of connected waypoints in the level.
        /// </summary>
        private List<List<GameObject>> WaypointGroups;

        /// <summary>
        /// Whether we are currently editing the level or not
        /// </summary>
        public bool IsEditing
        {
            get => staticIsEditing;
            set => staticIsEditing = value;
        }

        /// <summary>
        /// Static, so the editing state outlives reloads of the editor scene.
        /// </summary>
        static bool staticIsEditing = false;

        /// <summary>
        /// Gets the current editing mode.
        /// </summary>
        public EditorMode CurrentEditorMode { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to show the grid.
        /// </summary>
        public bool ShowGrid
        {
            // Stored in PlayerPrefs, so the grid visibility setting persists between sessions. A
            // missing key reads as 0, which means hidden.
            get => PlayerPrefs.GetInt("editor_grid") != 0;

            private set => PlayerPrefs.SetInt("editor_grid", value ? 1 : 0);
        }

        [SerializeField]
        [Tooltip("Set the tags of the layers that cannot be selected here")]
        private string[] notSelectableTags;

        private GameObject selectedObject;
        private Click lastClick;
        private int clickCounter;

        private BlockTypeExceptionWindow blockExceptions;

        public static LevelData CurrentLevel
        {
            get;
            set;
        }

        private ContentType currentContentType;

        /// <summary>
        /// Gets the currently selected object to add to the level.
        /// </summary>
        internal Block objectToAdd
        {
            get; private set;
        }

        static bool hasPlayed = false;

        public bool GridOff
        {
            get;
            private set;
        }

        private bool hasPlayerAndGoal
        {
            get
            {
                return FindWithTagInGrid("Player") != null && FindWithTagInGrid("Finish") != null;
            }
        }

        /// <summary>
        /// The first object with that tag on the editor's grid: the menu background's player and goal
        /// can outlive Home, and only the editor's own count.
        /// </summary>
        private GameObject FindWithTagInGrid(string tag)
        {
            return GameObject.FindGameObjectsWithTag(tag).FirstOrDefault(go => go.transform.IsChildOf(Grid.transform));
        }

        public static bool CanUpload
        {
            get
            {
                // Upload needs both a save and a completed play since the last edit. Every edit
                // resets both flags.
                return SavedLevel && hasPlayed;
            }
        }

        /// <summary>
        /// Gets the sprite renderers of the selected object and its children.
        /// </summary>
        private List<SpriteRenderer> selectedObjectRenderers
        {
            get
            {
                List<SpriteRenderer> renderers = new List<SpriteRenderer>();
                SpriteRenderer ownRenderer = selectedObject.GetComponent<SpriteRenderer>();
                if (ownRenderer)
                {
                    renderers.Add(ownRenderer);
                }
                SpriteRenderer[] childRenderers = selectedObject.GetComponentsInChildren<SpriteRenderer>();
                if (childRenderers.Length > 0)
                {
                    renderers.AddRange(childRenderers);
                }
                return renderers;
            }
            set
            {
                // Assigning this property calls its own setter again without end.
                selectedObjectRenderers = value;
            }
        }

        // Use this for initialization
        void Start()
        {
            Input.multiTouchEnabled = true;
            blockExceptions = FindObjectOfType<BlockTypeExceptionWindow>();

            // Reserves 8192 tween slots for the animations of many objects at once.
            LeanTween.init(8192);

            
            if (editorUI != null)
            {
                editorUI.SetCurrentActiveIcon(EditorMode.MovingObject);
            }
            LoadLevelAtStart();
            GridOff = false;
        }

        GameObject MovingSound;

        // Update is called once per frame
        void Update()
        {
            HandleInputMobile();
        }

        /// <summary>
        /// Saves a Level to a .json file with the name LevelData.ID.
        /// </summary>
        /// <param name="levelData">The level to save. If left to null, will default to CurrentLevel</param>
        /// <param name="callback">Callback handler to be invoked after the level has been uploaded.</param>
        public void SaveLevel(LevelData levelData = null, Action<CallBackResponse<bool>> callback = null)
        {
            if (levelData == null) levelData = CurrentLevel;

            if (levelData == null)
            {
                callback?.Invoke(new CallBackResponse<bool>(false));
                return;
            }

            var level = new LevelData(Grid)
            {
                ID = levelData.ID, 
                LevelName = levelData.LevelName, 
                CreatorName = CurrentUserInfo.localUserName, 
                Midground = selectedMidground, 
                Background = selectedBackground
            };
            if (editorUI)
            {
                level.IsClampX = editorUI.IsLevelClampX;
                level.IsClampY = editorUI.IsLevelClampY;
                level.AreLevelLimitsDisplayed = editorUI.AreLevelLimitsDisplayed;
            }

            level.Masters = GetMasterWaypointCells();

            // The level is flagged as saved before the loader finishes. A failed save still leaves
            // SavedLevel true.
            SavedLevel = true;

            SingletonBehaviour<LevelLoader>.Instance.SaveLevel(level, callback);
        }

        /// <summary>
        /// The cells of the master waypoints, one per group. A waypoint's drawn position is off its
        /// cell while its placement animation runs, so the cell is taken from the grid.
        /// </summary>
        private Vector2[] GetMasterWaypointCells()
        {
            var waypoints = new List<Vector2>();
            foreach (var group in WaypointGroups)
            {
                foreach (var go in group)
                {
                    if (go.GetComponent<Waypoint>().IsMaster)
                    {
                        waypoints.Add(Grid.GetAllObjects().First(o => o.Key.MyObject == go).Value);
                    }
                }
            }
            return waypoints.ToArray();
        }

        /// <summary>
        /// Loads the given level.
        /// </summary>
        /// <param name="level"></param>
        public void LoadLevel(LevelData level)
        {
            if (Grid != null)
            {
                Destroy(Grid.gameObject);
            }

            Grid = Grid.LoadGrid(level, "Grid_Editor");
            ReCreateWaypointsGroups();
            editorUI.ActionChangeBackground(level.Background, 0, false);
            editorUI.ActionChangeBackground(level.Midground, 1, false);

            undoManager = new UndoManager(Grid, undoListMaxSize);

            editorUI.SetClampToggle(level.IsClampX, level.IsClampY);
            editorUI.SetLevelLimitsToggle(level.AreLevelLimitsDisplayed);

            // Centres the camera on the grid. Example: a 20 by 10 grid puts it at (10, 3.3).
            Camera.main.transform.position = new Vector3(Grid.Width * 0.5f, Grid.Height * 0.38f - 0.5f, -10);
            var aspect = (float)Screen.width / Screen.height;

            // A screen wider than the grid fits the camera to height. Otherwise width fixes the
            // size. Example: a width of 20 on a 0.5 aspect gives a size of 20.
            if (aspect > (float)Grid.Width / Grid.Height)
            {
                Camera.main.orthographicSize = Grid.Height * 0.62f;
            }
            else
            {
                Camera.main.orthographicSize = Grid.Width * 0.5f * (1 / aspect);
            }

            if (!PlayerPrefs.HasKey("editor_grid"))
            {
                PlayerPrefs.SetInt("editor_grid", 1);
            }
            // A freshly loaded level counts as saved and played, so it can be uploaded at once.
            hasPlayed = true;
            SavedLevel = true;
        }

        /// <summary>
        /// Sets the level and loads the new LEVEL_TYPE TEST
        /// </summary>
        public void TestLevel()
        {
            // Testing needs both a Player-tagged and a Finish-tagged object in the scene. Without
            // them an error popup is shown instead.
            if (hasPlayerAndGoal)
            {
                try
                {
                    CurrentLevel.Masters = GetMasterWaypointCells();
                    var data = new LevelData(Grid)
                    {
                        ID = CurrentLevel.ID,
                        LevelName = CurrentLevel.LevelName,
                        CreatorName = CurrentUserInfo.localUserName,
                        Background = selectedBackground,
                        Midground = selectedMidground,
                        IsClampX = editorUI.IsLevelClampX,
                        IsClampY = editorUI.IsLevelClampY,
                        AreLevelLimitsDisplayed = editorUI.AreLevelLimitsDisplayed,
                        Masters = CurrentLevel.Masters
                    };
                    // The test grid gets its own LevelObjects; sharing the editor's would point them at the test's objects.
                    data.Objects = data.Objects.Select(o => new KeyValuePair<LevelObject, int[]>(new LevelObject(o.Key.tileString, (int)o.Key.rotation) { flipped = o.Key.flipped }, o.Value)).ToArray();

                    LevelHolder holder = FindObjectOfType<LevelHolder>();
                    if (holder != null)
                    {
                        Destroy(holder.gameObject);
                    }
                    // Any older holder is destroyed first, so exactly one LevelHolder carries the
                    // level into test mode.
                    holder = new GameObject("LevelHolder").AddComponent<LevelHolder>();
                    holder.LevelType = LevelHolder.LEVEL_TYPE.TEST;
                    holder.Level = data;

                    // CurrentLevel is replaced with the tested snapshot, so returning to the
                    // editor reloads this state.
                    CurrentLevel = data;
                    
                    SingletonBehaviour<LevelTesting>.Instance.Test();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
            {
                editorUI.OpenErrorPopup();
            }
        }

        /// <summary>
        /// Plays the level with the given level id. Static: Home's saved levels play without an editor.
        /// </summary>
        /// <param name="data"></param>
        public static void PlayLevel(LevelData data)
        {
            SingletonBehaviour<LevelLoader>.Instance.LoadLevel(data.ID, response =>
            {
                if (response.HasSucceeded && response.HasData)
                {
                    LevelHolder holder = FindObjectOfType<LevelHolder>();
                    if (holder != null)
                    {
                        Destroy(holder.gameObject);
                    }

                    holder = new GameObject("LevelHolder").AddComponent<LevelHolder>();
                    holder.LevelType = LevelHolder.LEVEL_TYPE.CUSTOM;
                    holder.Level = data;

                    var pcg = FindObjectOfType<PCGBackground>();
                    if (pcg != null)
                    {
                        pcg.ActionDestroy();
                    }

                    SceneManager.LoadScene("PCG_Test");
                }
            });
        }

        /// <summary>
        /// Sets the mode to use for when the user clicks or drags the mouse.
        /// </summary>
        public void SetMode(EditorMode editingMode)
        {
            // If we want to add an object, but there is no object selected, we want to change the mode to MovingObject mode.
            if (editingMode == EditorMode.Adding && objectToAdd == null)
            {
                editingMode = EditorMode.MovingObject;
            }
            CurrentEditorMode = editingMode;

            editorUI.SetCurrentActiveIcon(editingMode);
        }

        /// <summary>
        /// Sets the content type to edit.
        /// </summary>
        public void SetContentType(int i)
        {
            // Indices outside 0 to 4 fall back to content type 0.
            if(i < 0 || i > 4)
            { 
                i = 0;
            }
            currentContentType = (ContentType)i;
            if (!recentAddObject.ContainsKey(currentContentType))
            {
                recentAddObject.Add(currentContentType, null);
            }
            // A tab seen for the first time stores null, and SetObjectToAdd then returns early,
            // leaving objectToAdd unchanged.
            SetObjectToAdd(recentAddObject[currentContentType], currentContentType);
        }

        /// <summary>
        /// Toggles whether to display the grid or not.
        /// </summary>
        public void ToggleGrid()
        {
            ShowGrid = !ShowGrid;
        }

        public void ToggleGridOff()
        {
            if (ShowGrid)
            {
                GridOff = !GridOff;
            }
        }

        /// <summary>
        /// Sets whether to display the grid or not.
        /// </summary>
        public void SetGrid(bool active)
        {
            ShowGrid = active;
        }

        public void FadeToLayer(int contentType)
        {
            ContentType thingToToggle = SelectedTabToContentType((ContentType)contentType);

            for (int x = 0; x < Grid.Width; x++)
            {
                for (int y = 0; y < Grid.Height; y++)
                {
                    Cell curCell = Grid.GetCellAtCoords(x, y);
                    if (!curCell.IsEmpty)
                    {
                        LevelObject[] targets = curCell.CellContent;
                        for (int i = 0; i < targets.Length; i++)
                        {
                            if (targets[i] != null)
                            {
                                ContentType toMatch = targets[i].blockData.GetContentType();
                                if (toMatch == ContentType.Entities)
                                {
                                    toMatch = ContentType.Structure; // Because we don't have a toggle for entities, but they are both of the same layer
                                }
                                if (toMatch == thingToToggle)
                                {
                                    LevelEditorAnimations.FadeIn(targets[i].MyObject);
                                }
                                else
                                {
                                    LevelEditorAnimations.FadeOut(targets[i].MyObject);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the object to Add.
        /// </summary>
        /// <param name="objToAdd"></param>
        public void SetObjectToAdd(Block objToAdd, ContentType contentType)
        {
            // A null block leaves both the current block and the current content type unchanged.
            if (objToAdd == null)
            {
                return;
            }
            GameObject obj = objToAdd.GetPrefab();
            objectToAdd = objToAdd;
            if (!recentAddObject.ContainsKey(contentType))
            {
                recentAddObject.Add(contentType, objToAdd);
            }
            recentAddObject[contentType] = objToAdd;
            currentContentType = contentType;
            
            var sr = obj.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                editorUI.SetCurrentActiveIcon(sr);
            }
            else
            {
                // Prefabs without a root SpriteRenderer show the first child renderer as their
                // icon.
                editorUI.SetCurrentActiveIcon(obj.GetComponentInChildren<SpriteRenderer>());
            }
            
        }

        /// <summary>
        /// Returns if the target game object is from a scriptableobject Block
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private Block GetScriptableBlock(GameObject target)
        {
            foreach (var key in Block.Blocks.Keys)
            {
                // Blocks are matched by prefab name, so an instance is recognized only while its
                // name still equals the prefab's.
                if (
                    Block.Blocks[key].GetPrefab() &&     //The block was found to have a prefab assigned
                    Block.Blocks[key].GetPrefab().name == target.name) //We are still checking the same type of object (Ie Rock)
                {
                    return Block.Blocks[key];
                }
            }
            return null;
        }

        /// <summary>
        /// Gets where if the target block(gameobject) is able to be placed on the target cell.
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool GetBlockTypeExceptions(Cell cell,GameObject target)
        {
            Block blockData = GetScriptableBlock(target);
            if (blockData)
            {
                bool result = false;
                //Find out if the block has any block type exceptions assigned
                BlockType[] exceptions = blockExceptions.GetExceptionsForBlock(blockData.GetPrefab());
                if(exceptions != null)
                {
                    for (int i = 0; i < exceptions.Length; i++)
                    {
                        //Check if the cell has the block types assigned.
                        if(cell == null || cell.IsBlockType(exceptions[i], ContentLayer.Blocks))
                        {
                            result = true;
                            break;
                        }
                    }
                }

                //Check if the cell has a type assigned on it's blockcontents where the target has an exception on.
                if (cell == null || cell.CellContent == null)
                {
                    return result;
                }
                // Also refuses placement when content already in the cell lists the new block's
                // type as an exception, so the rule works in both directions.
                for (int i = 0; i < cell.CellContent.Length; i++)
                {
                    //Check if the cell has a block on this content content index 
                    if (cell.CellContent[i] == null)
                    {
                        continue;
                    }
                    //Get all the block type exceptions from the block on the cell
                    BlockType[] contentExceptions = blockExceptions.GetExceptionsForBlock(cell.CellContent[i].blockData.GetPrefab());

                    //Continue if the content doesn't have any exceptions
                    if(contentExceptions == null)
                    {
                        continue;
                    }
                    //Check if the exceptions of the content inpact the block we are trying to place.
                    foreach(BlockType ex in contentExceptions)
                    {
                        if (blockData.GetBlockType() == ex)
                        {
                            //The block we are trying to place has an exception assigned with the block we are trying to place on
                            result = true;
                            break;
                        }
                    }
                }

                return result;
            }
            return false;
        }

        /// <summary>
        /// Clears the level of everything except for the level boundaries.
        /// </summary>
        public void ClearLevel()
        {
            // The removal is recorded before the grid is reset, so undo can restore every cell.
            undoManager.AddRemoveAllAction();
            Grid.Reset(0, 0);
            SavedLevel = false;
            hasPlayed = false;
        }


        /// <summary>
        /// Resizes the level based on how big it should be
        /// </summary>
        /// <param name="newWidth"></param>
        /// <param name="newHeight"></param>
        public void ResizeLevel(int newWidth, int newHeight)
        {
            // The state is recorded before resizing. A player is recreated at the origin when
            // resizing lost it, and a goal is placed above it.
            undoManager.AddResizeAction();
            Grid.ResizeGrid(newWidth, newHeight);
            PlatformerEntityManager player = FindObjectOfType<PlatformerEntityManager>();

            Cell start = null;
            if (player) { 
                start = Grid.GetCellAt(player.transform.position);
            }

            if (start == null) //start doesn't exist
            {
                Grid.GetCellAt(Vector2.zero).EmptyCell();
                Grid.CreateLevelObject(new LevelObject("1 Entity_Player", 0), Vector2.zero);
            }

            // No ChestScript (after Clear) counts as a lost goal.
            ChestScript goal = FindObjectOfType<ChestScript>();
            Cell chest = goal ? Grid.GetCellAt(goal.transform.position) : null;
            if (chest == null)
            {
                Grid.GetCellAt(new Vector2(0, 1)).EmptyCell();
                Grid.CreateLevelObject(new LevelObject("2 Entity_Goal", 0), new Vector2(0, 1));
            }
            SavedLevel = false;
        }

        public void SetBackground(int background, int childIndex)
        {
            if(childIndex == 0)
            {
                selectedBackground = background;
                SingletonBehaviour<LevelLoader>.Instance.GetParallax().UpdateSpriteForLayer(childIndex, SingletonBehaviour<LevelLoader>.Instance.GetBackgroundImage(background));
            }
            else
            {
                selectedMidground = background;
                SingletonBehaviour<LevelLoader>.Instance.GetParallax().UpdateSpriteForLayer(childIndex, SingletonBehaviour<LevelLoader>.Instance.GetMidgroundImage(background));
            }
            SavedLevel = false;
        }

        /// <summary>
        /// Undo the last edit done to the grid.
        /// </summary>
        public void UndoLastEdit()
        {
            undoManager.UndoLastAction();
            // Undo may restore or remove waypoints, so the groups are rebuilt from the grid.
            ReCreateWaypointsGroups();
            SavedLevel = false;
            hasPlayed = false;
        }

        /// <summary>
        /// When a level has been completed this method will set LevelEditor to a state where upload is available.
        /// </summary>
        internal static void SetLevelCompleted()
        {
            hasPlayed = true;
        }

        /// <summary>
        /// Loads the CurrentLevel into the editor when the scene starts.
        /// </summary>
        public void LoadLevelAtStart()
        {
            if (CurrentLevel == null)
            {
                return;
            }
            editorUI = FindObjectOfType<UILevelEditorMain>();
            CurrentEditorMode = EditorMode.MovingObject;
            // Any editor grid left from before is destroyed before the stored level is loaded.
            GameObject oldGrid = GameObject.Find("Grid_Editor");
            Destroy(oldGrid);

            selectedBackground = CurrentLevel.Background;
            selectedMidground = CurrentLevel.Midground;

            Grid = Grid.LoadGrid(CurrentLevel, "Grid_Editor");
            ReCreateWaypointsGroups();
            undoManager = new UndoManager(Grid, undoListMaxSize);
        }

        #region Add / Remove methods

        /// <summary>
        /// Handles all user input.
        /// </summary>
        private void HandleInputDesktop()
        {
            // on UI click data doesnt proceed.
            if (EventSystem.current.IsPointerOverGameObject() && lastClick == null || Grid == null)
            {
                return;
            }

            Vector2 worldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 gridPosition = new Vector2(Mathf.Round(worldMousePosition.x), Mathf.Round(worldMousePosition.y));

            if (Input.GetMouseButtonDown(0))
            {
                HandleClickStart(gridPosition);
            }
            else if (Input.GetMouseButton(0))
            {
                HandleClickDrag(gridPosition);
            }
            else if (Input.GetMouseButtonUp(0) || lastClick != null)
            {
                HandleClickRelease(gridPosition);


                if (clickCounter < saveAfterNumberOfClicks)
                {
                    clickCounter++;
                }
                else
                {
                    clickCounter = 0;

                    // Autosave the level
                    SaveLevel();
                }
            }
        }

        /// <summary>
        /// Handles all touch input.
        /// </summary>
        private void HandleInputMobile()
        {
            // on UI click data doesnt proceed.
            if (Input.touchCount.Equals(1) && EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) || !Input.touchCount.Equals(1) || Grid == null)
            {
                return;
            }

            Vector2 worldMousePosition = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            Vector2 gridPosition = new Vector2(Mathf.Round(worldMousePosition.x), Mathf.Round(worldMousePosition.y));

            switch (Input.GetTouch(0).phase)
            {
                case TouchPhase.Began:
                    HandleClickStart(gridPosition);
                    break;
                case TouchPhase.Moved:
                    HandleClickDrag(gridPosition);
                    break;
                case TouchPhase.Ended:
                    HandleClickRelease(gridPosition);

                    // The autosave counter runs from 0 to saveAfterNumberOfClicks. With 20 that
                    // means a save on every 21st release.
                    if (clickCounter < saveAfterNumberOfClicks)
                    {
                        clickCounter++;
                    }
                    else
                    {
                        clickCounter = 0;

                        // Autosave the level
                        SaveLevel();
                    }
                    break;
            }
        }

        private List<Vector2> BrushCalculation(Vector2 start)
        {
            List<Vector2> result = new List<Vector2> { start };

            for (int offsetX = -brushSize; offsetX <= brushSize; offsetX++)
            {
                for (int offsetY = -brushSize; offsetY <= brushSize; offsetY++)
                {
                    // The centre cell is already first in the result and is skipped. With
                    // brushSize 1 this gives up to 9 cells, and cells outside the grid are
                    // dropped.
                    if (offsetX == 0 && offsetY == 0)
                    {
                        continue;
                    }
                    Vector2 newPos = start + new Vector2(offsetX * Grid.TileSize, offsetY * Grid.TileSize);
                    if (Grid.ContainsPosition(newPos))
                    {
                        result.Add(newPos);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Handles the start of a click by the user.
        /// </summary>
        private void HandleClickStart(Vector2 gridPosition)
        {
            changedCells.Clear();
            selectedObject = null;

            lastClick = null;
            if (Grid == null || !Grid.ContainsPosition(gridPosition))
            {
                return;
            }
            lastClick = new Click(gridPosition);


            var positions = BrushCalculation(gridPosition);
            foreach (var pos in positions)
            {
                switch (CurrentEditorMode)
                {
                    case EditorMode.MovingObject:
                        // Selection always reads the tapped cell, not each brush cell, so the same
                        // objects can be added once per brush cell.
                        Cell cell = Grid.GetCellAt(gridPosition);
                        if (cell != null)
                        {
                            if (currentContentType == ContentType.Level)    //If switched to Level tab
                            {
                                foreach (var t in cell.CellContent)          //Check all layers of LevelObject
                                {
                                    if (t != null) {
                                        if (t.MyObject != null && t.MyObject.GetComponent<Waypoint>() == null)
                                        {
                                            // The Level tab selects objects on every layer of the
                                            // cell except waypoints.
                                            selectedObjects.Add(t);                //If something is there, select it
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (!cell.CellIsEmpty(currentContentType.GetLayer())
                                    && cell.CellContent[(int)currentContentType.GetLayer()] != null)   //Check current layer
                                {
                                    selectedObjects.Add(cell.CellContent[(int)currentContentType.GetLayer()]);   //If something is there, select it
                                }
                            }

                            foreach (var obj in selectedObjects) //de or selecting
                            {
                                selectedObject = obj.MyObject;
                                if (selectedObject)
                                {
                                    // An object with an unselectable tag is skipped, as the drag and
                                    // the release skip it; the objects after it are still selected.
                                    if (notSelectableTags.Contains(selectedObject.tag))
                                    {
                                        continue;
                                    }
                                    LevelEditorAnimations.Select(selectedObject);

                                    for (int i = 0; i < selectedObjectRenderers.Count; i++)
                                    {
                                        selectedObjectRenderers[i].material.SetFloat("_Outline", 1);
                                        savedSortingOrders.Add(selectedObjectRenderers[i].sortingOrder);
                                    }
                                    SingletonBehaviour<AudioManager>.Instance.PlayOneShotSelect();
                                    MovingSound = SingletonBehaviour<AudioManager>.Instance.PlayOneShotMoving();
                                }
                            }
                        }
                        // Runs a drag right away at the start position, so the outline color is
                        // set before any movement.
                        HandleClickDrag(gridPosition);
                        break;
                    case EditorMode.Adding:
                        // In Adding mode, tapping an existing object of the current tab flips it
                        // instead of placing a new one.
                        selectedObject = OnSelect(pos);
                        if (selectedObject)
                        {
                            OnFlip(pos);
                        }

                        if (!selectedObject)
                        {
                            OnAdd(pos);
                        }
                        break;
                    case EditorMode.Removing:
                        OnRemove(pos);
                        break;
                    case EditorMode.Rotating:
                        OnRotate(pos);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the case where the user has clicked the screen and is dragging it.  This includes moving already-placed tiles,
        /// and dragging along with the right-click to remove tiles.
        /// </summary>
        private void HandleClickDrag(Vector2 gridPosition)
        {
            if (lastClick == null)
            {
                return;
            }
            var positions = BrushCalculation(gridPosition);
            foreach(var pos in positions)
            {
                if (selectedObject != null)
                {
                    // Holding on an already placed object while adding selects that object and moves it instead
                    if (CurrentEditorMode.Equals(EditorMode.Adding))
                    {
                        // Holding still on a placed object in Adding mode, with nothing placed yet
                        // this stroke, switches to moving it once the hold exceeds
                        // movementTimeOut.
                        if (changedCells.Count.Equals(0) && lastClick.ClickHoldTime > movementTimeOut)
                        {
                            Cell heldCell = Grid.GetCellAt(selectedObject.transform.position);
                            // Maps the tab to a cell layer index: Entities share layer 0 and
                            // Decoration uses layer 2. Other types use their own numeric value.
                            int layerIndex = (int)currentContentType;
                            switch (currentContentType)
                            {
                                case ContentType.Entities:
                                    layerIndex = 0;
                                    break;
                                case ContentType.Decoration:
                                    layerIndex = 2;
                                    break;
                            }

                            // The Level tab and empty layers never turn a hold into a move.
                            if (currentContentType == ContentType.Level || heldCell.CellContent[layerIndex] == null || heldCell.CellContent[layerIndex].MyObject == null)
                            {
                                continue;
                            }

                            var renderers = (from Renderer rend in selectedObjectRenderers select rend).ToList();
                            for (var c = 0; c < renderers.Count; c++)
                            {
                                renderers[c].material.SetFloat("_Outline", 1);
                                savedSortingOrders.Add(renderers[c].sortingOrder);
                            }

                            // Only the first renderer is lifted to 99, so the dragged object draws
                            // above the other tiles.
                            selectedObjectRenderers[0].sortingOrder = 99;
                            selectedObjects.Add(heldCell.CellContent[layerIndex]);
                            CurrentEditorMode = EditorMode.MovingObject;
                            editorUI.SetCurrentActiveIcon(EditorMode.MovingObject);
                            LevelEditorAnimations.Select(selectedObject);
                        }
                    }
                    else if (CurrentEditorMode.Equals(EditorMode.MovingObject))
                    {
                        foreach (LevelObject obj in selectedObjects)
                        {
                            selectedObject = obj.MyObject;

                            if (notSelectableTags.Contains(selectedObject.tag))
                            {
                                continue;
                            }

                            // The object follows the raw pointer, not the snapped grid position.
                            // Input.mousePosition also tracks the first touch on mobile.
                            selectedObject.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

                            selectedObjectRenderers[0].sortingOrder = 99;

                            Cell target = Grid.GetCellAt(pos);
                            bool targetHasException = GetBlockTypeExceptions(target, selectedObject);
                            Color targetColor = Color.blue;
                            // The outline turns red over a cell that is out of bounds, occupied or
                            // has an exception. The start cell stays blue, so dropping back in
                            // place reads as allowed.
                            if (!Grid.ContainsPosition(pos) || !target.CellIsEmpty(currentContentType.GetLayer()) || targetHasException)
                            {
                                if (target != Grid.GetCellAt(lastClick.StartPos))
                                {
                                    targetColor = Color.red;
                                }
                            }
                            for (int i = 0; i < selectedObjectRenderers.Count; i++)
                            {
                                selectedObjectRenderers[i].material.SetColor("_OutlineColor", targetColor);
                            }
                        }
                    }
                }

                // Each cell is painted or erased at most once per stroke. Drag events over already
                // visited cells do nothing.
                if (!lastClick.Visited.Contains(pos))
                {
                    // Lets check if all possible clicks are within bounds.
                    if (!Grid.ContainsPosition(pos))
                    {
                        // The first out-of-bounds brush cell ends processing for this drag event,
                        // so cells later in the brush list are skipped.
                        return;
                    }

                    switch (CurrentEditorMode)
                    {
                        case EditorMode.Removing:
                            OnRemove(pos);
                            break;
                        case EditorMode.Adding:
                            OnAdd(pos);
                            break;
                    }
                }

                if (lastClick != null)
                {
                    lastClick.UpdatePosition(gridPosition);
                }
            }
        }

        /// <summary>
        /// Handles mouse releases.
        /// </summary>
        private void HandleClickRelease(Vector2 gridPosition)
        {
            if (lastClick == null)
            {
                return;
            }

            lastClick.UpdatePosition(gridPosition);

            switch (CurrentEditorMode)
            {
                case EditorMode.Adding:
                    FinishAdd();
                    break;
                case EditorMode.Removing:
                    FinishRemove();
                    break;
                case EditorMode.Rotating:
                    FinishRotate();
                    break;
                case EditorMode.MovingObject:
                    OnMoveObject(lastClick.StartPos, gridPosition);
                    break;
            }
            selectedObject = null;
            lastClick = null;
        }

        GameObject OnSelect(Vector2 gridPosition)
        {
            Cell cell = Grid.GetCellAt(gridPosition);
            var contentType = currentContentType;

            if (contentType == ContentType.Level)
            {
                contentType = ContentType.Structure;
            }

            if (cell == null)
            {
                return null;
            }

            if (cell.CellIsEmpty(contentType.GetLayer()))
            {
                return null;
            }

            if (cell.CellContent[(int)contentType.GetLayer()] == null)
            {
                return null;
            }

            return cell.CellContent[(int)contentType.GetLayer()].MyObject;
        }

        /// <summary>
        /// Handles the event where the user tries to place a tile on the tilemap.
        /// </summary>
        private void OnAdd(Vector2 gridPosition)
        {
            GameObject existing = null;
            if (objectToAdd == null || objectToAdd.GetContentType() != currentContentType)
                return;

            if (currentContentType.Equals(ContentType.Entities))
            {
                if (objectToAdd.Equals(Block.Blocks["1 Entity_Player"]))
                {
                    existing = FindWithTagInGrid("Player");
                }
                else if (objectToAdd.Equals(Block.Blocks["7 Entity_PlaytestSpawn"]))
                {
                    existing = GameObject.FindWithTag("PlayTestStart");
                }

                if (existing != null)
                {
                    selectedObject = existing;
                    FinishAdd();
                    // Player and playtest-spawn entities are unique. Instead of placing a second
                    // copy, the existing one is selected and moved to the tapped cell.
                    selectedObjects.Add(Grid.GetCellAt(existing.transform.position).ContentOnBlockLayer);
                    savedSortingOrders.AddRange(selectedObjectRenderers.Select(r => r.sortingOrder));
                    OnMoveObject(existing.transform.position, gridPosition);
                    // Clearing lastClick ends the gesture, so the following drag and release do
                    // nothing more for this touch.
                    lastClick = null;
                    return;
                }
            }

            string tileKey = Block.GetTileKey(objectToAdd.GetPrefab());
            Cell cell = Grid.GetCellAt(gridPosition);

            // Placement is refused on an occupied layer and for prefabs that have no tile key.
            if (!cell.CellIsEmpty(currentContentType.GetLayer()) || string.IsNullOrEmpty(tileKey))
            {
                return;
            }

            if (GetBlockTypeExceptions(cell, objectToAdd.GetPrefab()))
            {
                return;
            }



            // A copy of the cell as it was before placement is kept, so FinishAdd can record one
            // undo step for the whole stroke.
            changedCells.Add(new KeyValuePair<Cell, Vector2>(cell.GetCopy(), gridPosition));
            GameObject target = Grid.CreateLevelObject(new LevelObject(tileKey, 0), gridPosition);
            if (!string.IsNullOrEmpty(tileKey) && Block.Blocks[tileKey].GetContentType().GetLayer() == ContentLayer.Modifiers)
            {
                if (target.GetComponent<Waypoint>())
                {
                    // A new waypoint starts as a non-master. UpdateWaypointGroup then promotes the
                    // first node in its group only if that group has no master.
                    target.GetComponent<Waypoint>().SetMaster(false);
                    UpdateWaypointGroup(AddWaypointToHisCellGroup(gridPosition, target));
                }
            }
            List<SpriteRenderer> newRend = new List<SpriteRenderer>
                    { 
                        target.GetComponent<SpriteRenderer>()
                    };
            // GetComponentsInChildren includes the root's own renderer, which is listed once.
            newRend.AddRange(target.GetComponentsInChildren<SpriteRenderer>().Except(newRend).ToList());
            // The root may have no renderer of its own (the player has none).
            newRend.RemoveAll(rend => !rend);


            foreach (SpriteRenderer rend in newRend)
            {
                // Raises the sorting order by the content type's numeric value so that later tabs
                // draw on top. Decoration is lowered by one so it draws behind.
                rend.sortingOrder += currentContentType != ContentType.Decoration ? (int)currentContentType : -1;
            }
            // Tiling depends on neighbours, so the sprite at the placed position is refreshed
            // after the object exists.
            Tiling.UpdateBlockSprite(Grid, gridPosition);
            SingletonBehaviour<AudioManager>.Instance.PlayOneShotPlaceObject();
            CustomAnimations.PopAppear(target);
            SingletonBehaviour<LevelTesting>.Instance.Session.objectsAdded++;
        }

        /// <summary>
        /// This method removes the given waypoint from the given group and tries redisperses the nodes.
        /// </summary>
        /// <param name="wp"></param>
        /// <param name="group"></param>
        private void RemoveWaypointFromCellGroup(GameObject wp, List<GameObject> group)
        {
            // The old group is removed first and its remaining nodes are re-added one by one. This
            // splits the group into connected pieces when the removed node was a bridge between
            // them.
            WaypointGroups.Remove(group);

            // This snapshot lets the new groups formed by the re-adding be found with Except, so
            // only those groups get a master assigned.
            List<List<GameObject>> oldWayPointGroups = new List<List<GameObject>>(WaypointGroups);
            foreach (var waypointNode in group)
            {
                // if group contains a reference to go then dont add it again.
                if (waypointNode != wp)
                {
                    AddWaypointToHisCellGroup(waypointNode.transform.position, waypointNode);
                }
            }

            // Except is evaluated lazily. It is enumerated after the re-adding is finished, so it
            // reflects the final group list.
            var newlyAddedGroups = WaypointGroups.Except(oldWayPointGroups);
            foreach (var waypointGroup in newlyAddedGroups)
            {
                UpdateWaypointGroup(waypointGroup);
            }
        }

        /// <summary>
        /// Handles the event where the user tries to rotate a tile placed on the tilemap.
        /// </summary>
        private void OnRotate(Vector2 gridPosition)
        {
            Cell cell = Grid.GetCellAt(gridPosition);

            if (cell == null || cell.IsEmpty)
            {
                return;
            }

            List<LevelObject> targets = new List<LevelObject>();
            if (currentContentType != ContentType.Level)
            {
                targets.Add(cell.CellContent[(int)currentContentType.GetLayer()]);
            }
            else
            {
                foreach (var t in cell.CellContent)
                {
                    targets.Add(t);
                }
            }
            

            foreach (LevelObject target in targets)
            {
                if (target == null)
                {
                    continue;
                }

                if(target.blockData.GetBlockType() == BlockType.Trigger)
                {
                    var waypoint = target.MyObject.GetComponent<Waypoint>();
                    // Tapping a non-master waypoint makes it the master of its group: every master
                    // in any group containing it is demoted first. Rotation is then skipped for
                    // all remaining targets.
                    if(waypoint != null && !waypoint.IsMaster)
                    {
                        foreach (var group in WaypointGroups)
                        {
                            if (group.Contains(waypoint.gameObject))
                            {
                                foreach (var go in group)
                                {
                                    if (go.GetComponent<Waypoint>().IsMaster)
                                    {
                                        go.GetComponent<Waypoint>().SetMaster(false);
                                    }
                                }
                            }
                        }

                        waypoint.SetMaster(true);
                        return;
                    }
                }
                
                if (target.blockData.GetRotationType() != Block.RotateOptions.NoRotation)
                {
                    // The rotate sound plays here and again after the rotation below, so one
                    // rotatable target plays it twice.
                    LevelEditorAnimations.Cancel(target.MyObject, target.blockData.GetRotationType() == Block.RotateOptions.Rotate180);
                    SingletonBehaviour<AudioManager>.Instance.PlayOneShotRotate();
                }

                // The cell is copied before rotating, so undo restores the earlier orientation.
                // Targets with NoRotation still get an entry.
                changedCells.Add(new KeyValuePair<Cell, Vector2>(cell.GetCopy(), gridPosition));

                if (target.blockData.GetRotationType() != Block.RotateOptions.NoRotation)
                {
                    target.RotateObject(target.blockData.GetRotationType() == Block.RotateOptions.Rotate180);
                    SingletonBehaviour<AudioManager>.Instance.PlayOneShotRotate();
                }
            }
        }

        /// <summary>
        /// Handles the mouse release event when the editing mode is set to Rotating.
        /// </summary>
        private void FinishRotate()
        {
            List<Cell> cells = new List<Cell>();
            List<Vector2> positions = new List<Vector2>();

            foreach (var pair in changedCells)
            {
                cells.Add(pair.Key);
                positions.Add(pair.Value);
            }

            // A tap that rotated nothing adds no undo step and keeps the saved and played flags.
            if (cells.Count == 0)
            {
                return;
            }

            undoManager.AddMultipleRotationActions(cells.ToArray(), positions.ToArray());
            SavedLevel = false;
            hasPlayed = false;
        }

        /// <summary>
        /// Handles the operation when the user right clicks on a tile.
        /// </summary>
        private void OnFlip(Vector2 gridPosition)
        {
            if (!objectToAdd)
            {
                return;
            }

            Cell cell = Grid.GetCellAt(gridPosition);

            if (cell.CellIsEmpty(currentContentType.GetLayer()))
            {
                return;
            }

            LevelObject target = cell.CellContent[(int)currentContentType.GetLayer()];

            // Interaction content is rotated rather than flipped. This also covers setting a
            // waypoint as master.
            if (target.blockData.GetContentType() == ContentType.Interaction)
            {
                OnRotate(gridPosition);
                return;
            }

            // A flip only happens when the tapped object is the same prefab as the one selected to
            // add and its block allows flipping. A tap on a different block does nothing.
            if (!target.blockData.GetCanFlip() || target.blockData.GetPrefab() != objectToAdd.GetPrefab())
            {
                return;
            }

            // A flip is recorded as its own undo step right away, not grouped per stroke, from the
            // cell as it was before the flip.
            undoManager.AddFlipAction(cell.GetCopy(), gridPosition);
            selectedObject.transform.localScale = new Vector3(-selectedObject.transform.localScale.x, selectedObject.transform.localScale.y, selectedObject.transform.localScale.z);
            target.FlipObject();
        }

        /// <summary>
        /// Handles the operation when the user releases the left mouse button.
        /// </summary>
        private void OnMoveObject(Vector2 fromPosition, Vector2 toPosition, ContentType? content = null)
        {
            if (MovingSound != null)
            {
                MovingSound.SetActive(false);
            }
            int sortingOrderOffset = 0;
            foreach (LevelObject obj in selectedObjects)
            {
                selectedObject = obj.MyObject;
                if (!selectedObject)
                {
                    continue;
                }
                if (notSelectableTags.Contains(selectedObject.tag))
                {
                    continue;
                }

                ContentType existingContentType = obj.blockData.GetContentType();
                if (content != null)
                {
                    existingContentType = (ContentType)content;
                }

                for (int i = 0; i < selectedObjectRenderers.Count; i++)
                {
                    selectedObjectRenderers[i].material.SetFloat("_Outline", 0);
                    // Restores the sorting order that was saved when the object was selected.
                    // Indices assume savedSortingOrders was filled in the same object and renderer
                    // order.
                    selectedObjectRenderers[i].sortingOrder = savedSortingOrders[i + sortingOrderOffset];
                }
                // The running offset into savedSortingOrders grows by Count per object, as
                // savedSortingOrders is filled once per renderer during selection. Example: two
                // objects with 2 renderers each read indices 0,1 and then 2,3.
                sortingOrderOffset += selectedObjectRenderers.Count;

                Cell targetCell = Grid.GetCellAt(toPosition);

                bool targetHasException = GetBlockTypeExceptions(targetCell, selectedObject);

                // The object snaps back to its start position when the drop lands outside the
                // grid, on the same cell, or on a cell with a block-type exception. No undo entry
                // is recorded in that case.
                if (!Grid.ContainsPosition(toPosition) || fromPosition.Equals(toPosition) ||
                    targetHasException)
                {
                    selectedObject.transform.position = fromPosition;

                    LevelEditorAnimations.Cancel(selectedObject);
                    selectedObject = null;
                    continue;
                }
                Cell startCell = Grid.GetCellAt(fromPosition);
                // A drop onto an occupied layer of the target cell is also rejected. The layer is
                // taken from the content override when one is given.
                if (targetCell == null || !targetCell.CellIsEmpty(existingContentType.GetLayer()))
                {
                    selectedObject.transform.position = fromPosition;

                    LevelEditorAnimations.Cancel(selectedObject);
                    selectedObject = null;
                    continue;
                }

                

                // Copies of both cells are recorded before the object is moved, so undo can
                // restore the state before the move.
                undoManager.AddMoveAction(startCell.GetCopy(), fromPosition, targetCell.GetCopy(), toPosition);

                // The object is freed from its old cell before it is assigned to the new one. This
                // keeps it from being listed in two cells at once.
                LevelObject moved = startCell.FreeObjectFromCell(existingContentType.GetLayer());

                targetCell.SetCell(moved);

                selectedObject.transform.position = toPosition;

                LevelEditorAnimations.Cancel(selectedObject);

            
                selectedObject = null;
                lastClick = null;
                // Both the destination and the source are retiled, because neighbour-dependent
                // sprites change on both sides.
                Tiling.UpdateBlockSprite(Grid, toPosition);
                Tiling.UpdateBlockSprite(Grid, fromPosition);

                // Update waypoint related to cell it is place on
                if((Grid.GetCellAt(toPosition).ContentOnModifierLayer != null) && (currentContentType == ContentType.Interaction))
                {
                    //Update waypoint related to the cell
                    GameObject wayPoint = Grid.GetCellAt(toPosition).ContentOnModifierLayer.MyObject;
                    if (wayPoint && wayPoint.GetComponent<Waypoint>())
                    {
                        foreach (var group in WaypointGroups)
                        {
                            if (group.Contains(wayPoint))
                            {
                                //Remove the waypoint from the group
                                group.Remove(wayPoint);
                                //Update the group
                                UpdateWaypointGroup(group);

                                break; //break, it was found
                            }
                        }
                        // Add the waypoint to another group
                        UpdateWaypointGroup(AddWaypointToHisCellGroup(toPosition, wayPoint));
                    }


                    
                }
                
            }

            // These per-selection lists are cleared here. The next selection appends to them
            // afresh, so stale sorting orders are never reused.
            savedSortingOrders.Clear();
            selectedObjects.Clear();
            SavedLevel = false;
            hasPlayed = false;
            SingletonBehaviour<AudioManager>.Instance.PlayOneShotDeselect();
        }

        /// <summary>
        /// Removes the content at the given gridPosition.
        /// </summary>
        private void OnRemove(Vector2 gridPosition)
        {
            Cell cell = Grid.GetCellAt(gridPosition);

            if (cell == null || cell.IsEmpty)
            {
                return;
            }

            int chestAmount = Grid.GetComponentsInChildren<ChestScript>().Length;

            // Cannot delete player and chest
            if ((currentContentType == ContentType.Structure && cell.IsBlockType(BlockType.Player))
                || (currentContentType == ContentType.Entities && cell.IsBlockType(BlockType.Player))
                || (cell.IsBlockType(BlockType.PlayTestStart)) 
                || (currentContentType == ContentType.Level && cell.IsBlockType(BlockType.Player) || (cell.IsBlockType(BlockType.Goal) && chestAmount == 1 && currentContentType != ContentType.Interaction && currentContentType != ContentType.Decoration)))
            {
                return;
            }

            // In the Interaction tab a waypoint leaves its group before the layer is emptied
            // below, so the groups never keep a removed waypoint.
            if((Grid.GetCellAt(gridPosition).ContentOnModifierLayer != null) && (currentContentType == ContentType.Interaction))
            {
                GameObject wayPoint = Grid.GetCellAt(gridPosition).ContentOnModifierLayer.MyObject;
                if (wayPoint.GetComponent<Waypoint>() != null)
                {
                    foreach (var group in WaypointGroups)
                    {
                        if (group.Contains(wayPoint))
                        {
                            group.Remove(wayPoint);
                            RemoveWaypointFromCellGroup(wayPoint, group);
                            break; //break, it was found
                        }
                    }
                }
            }

            // In the Structure and Entities tabs removal targets the block layer. In the other
            // tabs it targets that tab's own layer.
            if (Grid.GetCellAt(gridPosition).ContentOnBlockLayer != null && currentContentType == ContentType.Structure ||
                (Grid.GetCellAt(gridPosition).ContentOnBlockLayer != null && currentContentType == ContentType.Entities) ||
                (Grid.GetCellAt(gridPosition).ContentOnDecorationLayer != null && currentContentType == ContentType.Decoration) ||
                (Grid.GetCellAt(gridPosition).ContentOnModifierLayer != null && currentContentType == ContentType.Interaction))
            {
                changedCells.Add(new KeyValuePair<Cell, Vector2>(cell.GetCopy(), gridPosition));
                // The object pops away before the layer is emptied, so the animation still gets
                // its GameObject.
                CustomAnimations.PopDisappear(cell.CellContent[(int)currentContentType.GetLayer()].MyObject);

                cell.EmptyCellLayer(currentContentType.GetLayer());

                SingletonBehaviour<AudioManager>.Instance.PlayOneShotRemove();
                Tiling.UpdateBlockSprite(Grid, gridPosition);
                SingletonBehaviour<LevelTesting>.Instance.Session.objectsRemoved += 1;
            }
            else if (currentContentType == ContentType.Level) // the level content type will remove all objects in the cell
            {
                changedCells.Add(new KeyValuePair<Cell, Vector2>(cell.GetCopy(), gridPosition));
                // Special case for waypoints, these also need to be removed from their group
                if (Grid.GetCellAt(gridPosition).ContentOnModifierLayer != null)
                {
                    GameObject wayPoint = Grid.GetCellAt(gridPosition).ContentOnModifierLayer.MyObject;
                    if (wayPoint.GetComponent<Waypoint>() != null)
                    {
                        SingletonBehaviour<AudioManager>.Instance.PlayOneShotRemove();
                        foreach(var group in WaypointGroups)
                        {
                            if (group.Contains(wayPoint))
                            {
                                // The node is taken out of the list before regrouping, so
                                // RemoveWaypointFromCellGroup never re-adds it.
                                group.Remove(wayPoint);
                                RemoveWaypointFromCellGroup(wayPoint, group);
                                break; //break, it was found
                            }
                        }
                    }
                }

                foreach (var obj in cell.CellContent)
                {
                    if (obj != null)
                    {
                        CustomAnimations.PopDisappear(obj.MyObject);
                        SingletonBehaviour<LevelTesting>.Instance.Session.objectsRemoved += 1;
                    }
                }

                cell.EmptyCell();
                SingletonBehaviour<AudioManager>.Instance.PlayOneShotRemove();
                Tiling.UpdateBlockSprite(Grid, gridPosition);
            }
            SavedLevel = false;
            hasPlayed = false;
        }

        /// <summary>
        /// Handles the mouse release event when the editing mode is set to Adding.
        /// </summary>
        private void FinishAdd()
        {
            List<Cell> cells = new List<Cell>();
            List<Vector2> positions = new List<Vector2>();

            foreach (var pair in changedCells)
            {
                cells.Add(pair.Key);
                positions.Add(pair.Value);
            }

            // The saved and played flags are reset even when nothing was added during the stroke.
            if (cells.Count != 0)
            {
                undoManager.AddMultipleAddActions(cells.ToArray(), positions.ToArray());
            }
            SavedLevel = false;
            hasPlayed = false;
        }

        /// <summary>
        /// Handles the mouse release event when the editing mode is set to Removing.
        /// </summary>
        private void FinishRemove()
        {
            List<Cell> cells = new List<Cell>();
            List<Vector2> positions = new List<Vector2>();

            foreach (var pair in changedCells)
            {
                cells.Add(pair.Key);
                positions.Add(pair.Value);
            }

            if (cells.Count == 0)
            {
                return;
            }

            // Undo is recorded for the whole stroke on release, using the snapshots taken before
            // each removal.
            foreach (var pair in changedCells)
            {
                // One null snapshot stops the loop with no undo entry recorded, even though cells
                // were already changed.
                if (pair.Key == null)
                {
                    return;
                }

                // Content is removed through the grid for each recorded position whose snapshot
                // held something on the current layer.
                if (pair.Key.CellContent[(int)currentContentType.GetLayer()] != null)
                {
                    Grid.RemoveContentFromLayer(pair.Value, currentContentType.GetLayer());
                    Tiling.UpdateBlockSprite(Grid, pair.Value);
                }
            }

            undoManager.AddMultipleRemoveActions(cells.ToArray(), positions.ToArray());
            SavedLevel = false;
            hasPlayed = false;
        }
        #endregion

        private ContentType SelectedTabToContentType(ContentType tab)
        {
            return tab switch
            {
                ContentType.Entities => ContentType.Structure,
                ContentType.Level => ContentType.Structure,
                _ => tab
            };
        }

        /// <summary>
        /// Tries to add a waypoint to the logic waypoints group.
        /// </summary>
        /// <param name="gridPosition"></param>
        /// <param name="go"></param>
        private List<GameObject> AddWaypointToHisCellGroup(Vector2 gridPosition, GameObject go)
        {
            List<List<GameObject>> groupsToMerge = new List<List<GameObject>>();

            // Checks all four sides in the order up, right, down, left. Every touching group is
            // collected, and the node has already been added to each of them.
            TryAddingOnNeighbourGroup(go, gridPosition, 0, groupsToMerge);
            TryAddingOnNeighbourGroup(go, gridPosition, 1, groupsToMerge);
            TryAddingOnNeighbourGroup(go, gridPosition, 2, groupsToMerge);
            TryAddingOnNeighbourGroup(go, gridPosition, 3, groupsToMerge);

            if (groupsToMerge.Count > 0)
            {
                if (groupsToMerge.Count == 1)
                {
                    // if we want to add a master waypoint, we want to make sure
                    // that we unassign any other previous masters.
                    if (go.GetComponent<Waypoint>().IsMaster)
                    {
                        foreach (var waypointNode in groupsToMerge[0])
                        {
                            if (waypointNode.GetComponent<Waypoint>().IsMaster && waypointNode != go)
                            {
                                waypointNode.GetComponent<Waypoint>().SetMaster(false);
                            }
                        }
                    }
                    // With a single touching group the node has already been appended to it, so
                    // that group is returned as is and WaypointGroups is left unchanged.
                    return groupsToMerge[0];
                }

                // need to merge groups in this case
                List<GameObject> newGroup = new List<GameObject>();
                foreach (var group in groupsToMerge)
                {
                    // Each touched group is removed from WaypointGroups and its nodes are copied
                    // into one new group. The Contains check drops the node that was appended to
                    // several groups.
                    WaypointGroups.Remove(group);

                    foreach (var waypointNode in group)
                    {
                        if (!newGroup.Contains(waypointNode))
                        {
                            newGroup.Add(waypointNode);
                        }
                    }
                }

                if (go.GetComponent<Waypoint>().IsMaster)
                {
                    foreach (var waypointNode in newGroup)
                    {
                        if (waypointNode.GetComponent<Waypoint>().IsMaster && waypointNode != go)
                        {
                            waypointNode.GetComponent<Waypoint>().SetMaster(false);
                        }
                    }
                }

                WaypointGroups.Add(newGroup);
                return newGroup;
            }

            // The node touches no group, so it starts a new group of its own.
            List<GameObject> waypointGroup = new List<GameObject> { go };
            WaypointGroups.Add(waypointGroup);
            return waypointGroup;
        }


        /// <summary>
        /// Tries adding the target waypoint node on another existing group.
        /// </summary>
        /// <param name="go">the waypoint node.</param>
        /// <param name="gridPosition">The position in grid space.</param>
        /// <param name="direction">Direction to check from the target
        /// 0-Up; 1-Right; 2-Down; 3-Left;</param>
        /// <param name="groupsToMerge">Merges groups when needed, adds it to this list.</param>
        private void TryAddingOnNeighbourGroup(GameObject go, Vector2 gridPosition, int direction, List<List<GameObject>> groupsToMerge)
        {
            Vector2? toAdd;
            Vector2? wrapping = null;
            switch (direction)
            {
                // The wrap checks compare positions against a world limit offset by half a tile,
                // so they only match when cell centres sit exactly half a tile inside the limits.
                // Exact float equality is used, so any drift in position means no wrap is found.
                case 0:
                    toAdd = new Vector2(0, Grid.TileSize);
                    if (gridPosition.y == Grid.WorldLimitMaxY - 0.5f)
                    {
                        wrapping = new Vector2(gridPosition.x, Grid.WorldLimitMinY + 0.5f);
                    }
                    break;
                case 1:
                    toAdd = new Vector2(Grid.TileSize, 0);
                    if (gridPosition.x == Grid.WorldLimitMaxX - 0.5f)
                    {
                        wrapping = new Vector2(Grid.WorldLimitMinX + 0.5f, gridPosition.y);
                    }
                    break;
                case 2:
                   toAdd = new Vector2(0, -Grid.TileSize);
                    if(gridPosition.y == Grid.WorldLimitMinY + 0.5f)
                    {
                        wrapping = new Vector2(gridPosition.x, Grid.WorldLimitMaxY - 0.5f);
                    }
                    break;
                default: //3
                    toAdd = new Vector2(-Grid.TileSize, 0);
                    if (gridPosition.x == Grid.WorldLimitMinX + 0.5f)
                    {
                        wrapping = new Vector2(Grid.WorldLimitMaxX - 0.5f, gridPosition.y);
                    }
                    break;
            }

            Cell cellToCheck = Grid.GetCellAt(gridPosition + (Vector2)toAdd);
            // The wrapped cell on the opposite edge is used only when the direct neighbour lies
            // outside the grid, so waypoints on opposite edges join one group.
            if(cellToCheck == null && wrapping != null)
            {
                cellToCheck = Grid.GetCellAt((Vector2)wrapping);
            }
            if (cellToCheck != null && cellToCheck.ContentOnModifierLayer != null && cellToCheck.ContentOnModifierLayer.MyObject != null)
            {
                foreach (var wayPointGroup in WaypointGroups)
                {

                    if (wayPointGroup.Contains(cellToCheck.ContentOnModifierLayer.MyObject))
                    {
                        // The node is appended to every neighbouring group it touches. A node that
                        // touches two groups is therefore listed in both until the caller merges
                        // them.
                        wayPointGroup.Add(go);
                        groupsToMerge.Add(wayPointGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Called to recreate all the groups.
        /// </summary>
        public void ReCreateWaypointsGroups()
        {
            // Rebuilds every group from scratch by scanning every cell. Waypoints are fed in
            // column by column, so groups merge as neighbours appear.
            WaypointGroups = new List<List<GameObject>>();
            for (var x = 0; x < Grid.Width; x++)
            {
                for (var y = 0; y < Grid.Height; y++)
                {
                    var cell = Grid.GetCellAtCoords(x,y);
                    // This assumes every object on the modifier layer has a GameObject. A null
                    // MyObject here would throw.
                    if (cell.ContentOnModifierLayer != null && cell.ContentOnModifierLayer.MyObject.GetComponent<Waypoint>())
                    {
                        AddWaypointToHisCellGroup(new Vector2(x, y), cell.ContentOnModifierLayer.MyObject);
                    }
                }
            }

            // Runs after all merges are done, so each final group ends up with exactly one master.
            foreach(var group in WaypointGroups)
            {
                UpdateWaypointGroup(group);
            }
        }

        /// <summary>
        /// Makes sure the given waypoint group has exactly one master.
        /// </summary>
        /// <param name="waypointGroup"></param>
        public static void UpdateWaypointGroup(List<GameObject> waypointGroup)
        {
            if (waypointGroup.Count == 0)
            {
                return;
            }
            bool haveMaster = false;
            foreach(var node in waypointGroup)
            {
                Waypoint comp = node.GetComponent<Waypoint>();
                if (comp.IsMaster)
                {
                    // Keeps only the first master found in list order and demotes any later ones,
                    // so a group that gained a second master through a merge ends with exactly
                    // one. Example: masters at positions 1 and 3 leave only position 1 as master.
                    comp.SetMaster(!haveMaster);
                    haveMaster = true;
                }
                else
                {
                    comp.SetMaster(false);
                }
            }
            if (!haveMaster)
            {
                // No node was master, so the first node in the list is promoted. An empty group
                // returned earlier, so index 0 always exists here.
                waypointGroup[0].GetComponent<Waypoint>().SetMaster(true);
            }
        }
    }
}
