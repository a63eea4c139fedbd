/*
 * Singleton that builds and runs a level session: it waits for a LevelHolder, takes over its grid,
 * wires the player to input, camera and parallax, then counts play time while not paused.
 * Collected keys are tracked against grid triggers, and a satisfied trigger pops away after a
 * delay scaled by its wrapped distance to the player. LoadLevel either rebuilds everything or
 * restores the last checkpoint with the keys SaveCheckpoint stored. Escape toggles pause outside
 * the level editor, and Finish runs a one-time end sequence that may unlock the next progression
 * level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.General;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Flipped_Out.Scripts.UI;
using UnityEngine.Assertions;

using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using nl.SOLLETIX.FlippedOut.LevelEditing;

namespace nl.SOLLETIX.FlippedOut.Game
{
    /// <summary>
    /// The component is required because ESetUp fetches it with GetComponent to hand it the
    /// player's InputState.
    /// </summary>
    [RequireComponent(typeof(ControllerInputManager))]
    public class GameController : SingletonBehaviour<GameController>
    {
        /// <summary>
        /// Paused stops the play timer and decides whether Escape resumes or pauses.
        /// </summary>
        public bool Paused;

        [SerializeField] public GameObject pn_GameOver;
        [SerializeField] private Transform tf_Background;
        [SerializeField]
        Texture2D spriteSheet;

        /// <summary>
        /// The holder's grid, moved under this object in ESetUp; it is null until setup has run.
        /// </summary>
        public LevelObjects.Grid LevelGrid { get; private set; }
        private PlatformerEntityManager playerController;

        /// <summary>
        /// Static, so SetLevelOptions can set them without an instance; ESetUp overwrites
        /// CurrentLevel from the holder.
        /// </summary>
        public static int CurrentLevel { get; private set; }
        public static bool IsProgressionLevel { get; private set; }
        public static bool IsRandomLevel { get; private set; }

        private GameState gameState;

        public bool ReadyToStart { get; set; }

        public bool IsTestLevel { get; private set; }

        public bool IsClampY { get; private set; }

        /// <summary>
        /// Play time, built up from deltaTime while ReadyToStart is set and the game is not paused.
        /// </summary>
        public TimeSpan Time = new(0);

        public TimeSpan checkPointTime = new(0);

        private bool startUpsideDown;

        /// <summary>
        /// keysCollected holds keys picked up since the last load; savedKeys is its copy at the
        /// last checkpoint, restored when a level reloads without reset.
        /// </summary>
        private readonly List<CollectibleCoin> keysCollected = new List<CollectibleCoin>();
        private readonly List<CollectibleCoin> savedKeys = new List<CollectibleCoin>();

        /// <summary>
        /// Example: 75.5 seconds of play shows as 01:15.
        /// </summary>
        public string TimeString { get { return Time.Minutes.ToString("d2") + ":" + Time.Seconds.ToString("d2"); } }
        public string TimePreciseString { get { return Time.Minutes.ToString("d2") + ":" + Time.Seconds.ToString("d2") + ":" + Time.Milliseconds.ToString("d1"); } }

        public string TimeMinutesSecondsMilliseconds
        {
            get
            {
                // Milliseconds divided by 10 gives hundredths, so 75.437 seconds shows as
                // 01:15:43.
                return Time.Minutes.ToString("d2") + ":" + Time.Seconds.ToString("d2") + ":" + (Time.Milliseconds / 10).ToString("d2");
            }
        }

        public double TimeMilliseconds { get { return Time.TotalMilliseconds; } }

        public bool IsFinished { get; private set; }

        void Start()
        {
            ReadyToStart = false;
            // The first load always resets, because no checkpoint exists yet.
            LoadLevel(true);
        }

        public void LoadLevel(bool resetLevel = false)
        {
            // Clearing first means a checkpoint reload starts from exactly the saved keys.
            keysCollected.Clear();

            if (pn_GameOver != null)
                pn_GameOver.SetActive(false);

            // Checkpoint reload: the saved triggers are re-enabled and checked against the
            // restored key count before GameState restores its saved state.
            if (!resetLevel && gameState != null)
            {
                keysCollected.AddRange(savedKeys);

                foreach (var trigger in gameState.triggers)
                {
                    trigger.gameObject.SetActive(true);
                }
                CheckCollectables();

                StartCoroutine(gameState.LoadState(keysCollected.Count));
                SingletonBehaviour<InfiniteCamera>.Instance.Reset();
            }
            else
            {
                // Full reset: both timers go to zero, the cameras reset, and the old grid, warp
                // shadows and player are destroyed before ESetUp builds everything again.
                Time = TimeSpan.Zero;
                checkPointTime = TimeSpan.Zero;

                PlayerCameraController cameraController = FindObjectOfType<PlayerCameraController>();
                if (cameraController != null)
                {
                    cameraController.Reset();
                }
                SingletonBehaviour<InfiniteCamera>.Instance.Reset();

                if (LevelGrid != null)
                {
                    Destroy(LevelGrid.gameObject);
                    foreach (WarpShadow warp in FindObjectsOfType<WarpShadow>())
                    {
                        Destroy(warp.gameObject);
                    }
                }

                if (playerController != null)
                {
                    Destroy(playerController.gameObject);
                }

                // The holder's grid is cleared before setup starts, so ESetUp sees no grid and
                // generates it again. Start can run before the holder exists; ESetUp waits for it.
                FindObjectOfType<LevelHolder>()?.ClearGrid();

                StartCoroutine(ESetUp());
            }
        }

        void Update()
        {
            // The background follows the camera, one unit further along z; test levels skip this.
            if (!IsTestLevel)
                tf_Background.position = Camera.main.transform.position + Vector3.forward;

            // deltaTime is scaled, so the timer also stops whenever timeScale is zero.
            if (ReadyToStart && !Paused) { Time = Time.Add(TimeSpan.FromSeconds(UnityEngine.Time.deltaTime)); }
            if (UnityEngine.Input.GetKeyUp(KeyCode.Escape))
            {
                if (SceneManager.GetActiveScene().name != "Level_Editor")
                {
                    // All tweens are cancelled before the pause menu is opened or closed.
                    if (LeanTween.isTweening())
                    {
                        LeanTween.cancelAll();
                    }
                    FindObjectOfType<AudioManager>().PlayOneShotButton();

                    if (Paused)
                    {
                        SingletonBehaviour<GameUIController>.Instance.ActionBack(true);
                    }
                    else
                    {
                        SingletonBehaviour<GameUIController>.Instance.ActionPause();
                    }
                }
            }
        }

        public static void SetLevelOptions(int levelID, bool isProgression, bool isRandom)
        {
            CurrentLevel = levelID;
            IsProgressionLevel = isProgression;
            IsRandomLevel = isRandom;
        }

        public void CheckCollectables(CollectibleCoin key = null)
        {
            // A key reported twice is counted once.
            if (key != null && !keysCollected.Contains(key)) keysCollected.Add(key);

            List<GameObject> objectsToRemove = new List<GameObject>();
            if (gameState != null)
            {
                // An index loop is used because triggers are removed during the walk; i steps back
                // after each removal so the next trigger is not skipped.
                for (int i = 0; i < gameState.triggers.Count; i++)
                {
                    if (gameState.triggers[i] == null)
                    {
                        continue;
                    }

                    Trigger trigger = gameState.triggers[i];
                    // A trigger carried off the grid has no cell; it is checked again next time.
                    Cell cell = LevelGrid.GetCellAt(trigger.transform.position);
                    if (cell == null)
                    {
                        continue;
                    }
                    // A trigger whose cell has lost its block is hidden and dropped from the list
                    // for good.
                    if (cell.ContentOnBlockLayer == null)
                    {
                        trigger.gameObject.SetActive(false);
                        gameState.triggers.RemoveAt(i);
                        i--;
                    }
                    else
                    {

                        // Example: with 3 keys collected, any trigger needing 3 or fewer keys is
                        // scheduled to pop.
                        if (keysCollected.Count >= trigger.Keys)
                        {
                            objectsToRemove.Add(trigger.gameObject);
                        }
                    }
                }
            }

            // The all-keys sound plays once per check, however many triggers open.
            if (objectsToRemove.Count > 0)
            {
                DelayedRemoval(objectsToRemove);
                SingletonBehaviour<AudioManager>.Instance.PlayOneShotAllKeys();
            }
        }

        private void DelayedRemoval(IList<GameObject> objectsToRemove)
        {
            // Triggers only come from gameState, which ESetUp creates after finding the player, so
            // a player exists by the time this runs.
            Vector2 player = playerController.transform.position;
            float maxDistance = Mathf.Max(LevelGrid.Width, LevelGrid.Height);

            foreach (GameObject gObj in objectsToRemove)
            {
                if (gObj == null)
                    continue;

                // Distance is measured to the trigger and to its eight copies shifted by the
                // grid's width and height, as if the level repeated on every side, and the
                // smallest is kept.
                float shortestDistance = Mathf.Min(new float[] {
                    Vector2.Distance(player, gObj.transform.position),
                    Vector2.Distance(player, gObj.transform.position + Vector3.up * LevelGrid.Height),
                    Vector2.Distance(player, gObj.transform.position - Vector3.up * LevelGrid.Height),
                    Vector2.Distance(player, gObj.transform.position + Vector3.right * LevelGrid.Width),
                    Vector2.Distance(player, gObj.transform.position - Vector3.right * LevelGrid.Width),
                    Vector2.Distance(player, gObj.transform.position + Vector3.up * LevelGrid.Height + Vector3.right * LevelGrid.Width),
                    Vector2.Distance(player, gObj.transform.position + Vector3.up * LevelGrid.Height - Vector3.right * LevelGrid.Width),
                    Vector2.Distance(player, gObj.transform.position - Vector3.up * LevelGrid.Height + Vector3.right * LevelGrid.Width),
                    Vector2.Distance(player, gObj.transform.position - Vector3.up * LevelGrid.Height - Vector3.right * LevelGrid.Width),
                });

                // Dividing by the larger grid side gives the delay in seconds; for example, a
                // nearest distance of 5 on a 20 by 10 grid gives 0.25 seconds.
                float delayFactor = shortestDistance / maxDistance;

                GameObject parentGO = null;
                // The block under the trigger has its children hidden at once and is passed to
                // PopExplode, which pops it after the trigger fades.
                if (LevelGrid.GetCellAt(gObj.transform.position).ContentOnBlockLayer != null) { 
                    parentGO = LevelGrid.GetCellAt(gObj.transform.position).ContentOnBlockLayer.MyObject;
                }

                if (parentGO != null)
                {
                    for (int i = parentGO.transform.childCount - 1; i >= 0; i--)
                    {
                        parentGO.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }

                CustomAnimations.PopExplode(gObj, .1f, parentGO, LeanTweenType.linear, delayFactor);
            }
        }

        public void Finish()
        {
            IsFinished = true;
            Paused = true;
            // isFinishing makes repeated Finish calls start EFinish only once, while each call
            // still sets IsFinished and Paused.
            if (!isFinishing)
            {
                isFinishing = true;
                StartCoroutine(EFinish());
            }
        }

        private bool isFinishing = false;
        private IEnumerator EFinish()
        {
            // Every child of the AudioManager is stopped, and each child needs an AudioSource.
            foreach (Transform child in SingletonBehaviour<AudioManager>.Instance.gameObject.transform)
            {
                child.gameObject.GetComponent<AudioSource>().Stop();
            }

            SingletonBehaviour<GameUIController>.Instance.FadeOutUI();

            // The UI fade gets two seconds of scaled time before the finish screen appears.
            yield return new WaitForSeconds(2);
            SingletonBehaviour<GameUIController>.Instance.OnFinish();

            // Progress only advances when this is the furthest unlocked level and not the last
            // one; for example, KEY_LEVEL 4, CurrentLevel 4 and MaxLevel 10 store 5, while
            // replaying level 2 changes nothing.
            if (IsProgressionLevel && PlayerPrefs.GetInt("KEY_LEVEL", 0) == CurrentLevel && PlayerPrefs.GetInt("KEY_LEVEL", 0) < LevelGenerator.MaxLevel - 1)
            {
                PlayerPrefs.SetInt("KEY_LEVEL", PlayerPrefs.GetInt("KEY_LEVEL") + 1);
            }

            // Both flags are cleared so a later Finish can run again; Paused stays true.
            isFinishing = false;
            IsFinished = false;
        }

        public void ResetChasingEnemies()
        {
            foreach (EnemyBehaviour enemy in FindObjectsOfType<EnemyBehaviour>())
            {
                enemy.ReturnToOrgin();
            }
        }

        private IEnumerator ESetUp()
        {
            LevelHolder holder = null;
            // The predicate stores the found holder as a side effect, so holder is set once the
            // wait ends.
            yield return new WaitUntil(() =>
            {
                holder = FindObjectOfType<LevelHolder>();
                return holder != null;
            });

            IsTestLevel = holder.LevelType == LevelHolder.LEVEL_TYPE.TEST;

            LevelData levelData = holder.Level;
            // A campaign level is its slot on the campaign, whatever seed built it.
            CurrentLevel = holder.LevelType == LevelHolder.LEVEL_TYPE.CAMPAIGN ? holder.levelID : holder.Level.ID;

            // Old children named Grid are removed before the holder's grid is attached, so only
            // one grid remains under this object.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                if (transform.GetChild(i).name.StartsWith("Grid"))
                {
                    Destroy(transform.GetChild(i).gameObject);
                }
            }

            if (!holder.LevelGrid)
            {
                holder.GenerateGrid();
            }


            LevelGrid = holder.LevelGrid;
            LevelGrid.transform.parent = transform;
            LevelGrid.transform.position = Vector3.zero;


            SingletonBehaviour<GameUIController>.Instance.SetLevelInfo(levelData.LevelName, levelData.CreatorName);

            IsClampY = false;

            if (!playerController)
            {
                // The assignment inside the predicate keeps polling until a
                // PlatformerEntityManager exists and stores it in playerController.
                yield return new WaitUntil(() => playerController = FindObjectOfType<PlatformerEntityManager>());
            }

            playerController.GetComponent<Warp>().SetGrid(LevelGrid);
            // The player is spawned with the level, so keyboard and gamepad input is handed to it here.
            GetComponent<ControllerInputManager>().SetInputState(playerController.GetComponent<InputState>());

            // This is an assignment, not a comparison: it records whether the player spawned
            // upside down and turns it upright. Near the end of setup it is turned back, with
            // flipped collision and gravity scale -1.
            if (startUpsideDown = playerController.transform.eulerAngles.z == 180f)
            {
                playerController.transform.eulerAngles += new Vector3(0f, 0f, 180f);
            }
            PlayerCameraController playerCamera = FindObjectOfType<PlayerCameraController>();

            ParallaxManager parallaxManager = SingletonBehaviour<LevelLoader>.Instance.GetParallax();
            playerCamera.StartController(playerController);
            parallaxManager.SetFocalPoint(playerController.transform);
            parallaxManager.ClampMovementOnAxes(false, false);
            parallaxManager.SetCamera(playerCamera.GetComponent<Camera>());
            parallaxManager.SetGrid(LevelGrid);
            

            //Get the images from the livelLoader singleton
            LevelLoader loader = SingletonBehaviour<LevelLoader>.Instance;
            // After InitialiseElements, layer 0 takes the background and layer 1 the midground,
            // each looked up through the LevelLoader from the level data.
            Sprite backgroundImage = loader.GetBackgroundImage(holder.Level.Background);
            parallaxManager.InitialiseElements();
            parallaxManager.UpdateSpriteForLayer(0, backgroundImage);

            Sprite midgroundImage = loader.GetMidgroundImage(holder.Level.Midground);
            parallaxManager.UpdateSpriteForLayer(1, midgroundImage);

            // The player's body becomes dynamic only after grid, camera and parallax are wired.
            playerController.GetComponent<Rigidbody2D>().isKinematic = false;
            SingletonBehaviour<InfiniteCamera>.Instance.Reset();

            // A new GameState replaces any earlier one, and CheckCollectables then applies the
            // current keys to its triggers.
            gameState = new GameState(playerController, LevelGrid);
            CheckCollectables();

            if (levelData.AreLevelLimitsDisplayed)
            {
                SingletonBehaviour<InfiniteCamera>.Instance.DisplayLevelLimits();
            }

            UnityEngine.Time.timeScale = 1;
            yield return new WaitUntil(() => FindObjectOfType<InfiniteCamera>());

            if (startUpsideDown)
            {

                playerController.transform.Rotate(Vector3.back * 180f);
                playerController.GetComponent<CollisionState>().SetFlipped(true);
                playerController.GetComponent<Rigidbody2D>().gravityScale = -1;
            }

            // The start position is saved as the first checkpoint, so a reload without reset
            // returns here until a later checkpoint replaces it.
            SaveCheckpoint(startUpsideDown);
            SingletonBehaviour<AudioManager>.Instance.PlayOneShotBegin();

            // Only test levels start the timer here; otherwise ReadyToStart keeps its false value
            // from Start until other code sets it.
            if(IsTestLevel) 
            {
                ReadyToStart = true;
            }
        }

        internal void SaveCheckpoint(bool startUpsideDown)
        {
            // savedKeys receives the elements of keysCollected, not the same list, so later
            // pickups do not alter the checkpoint.
            savedKeys.Clear();
            List<AbstractCollectible> savedCollectibles = new();
            savedKeys.AddRange(keysCollected);
            // Only collectibles still active in the grid are passed to GameState.
            foreach (AbstractCollectible c in LevelGrid.GetComponentsInChildren<AbstractCollectible>())
            {
                if (c.gameObject.activeSelf)
                {
                    savedCollectibles.Add(c);
                }

            }
            gameState.SaveState(savedCollectibles.ToArray(), true);
            this.startUpsideDown = startUpsideDown;
            // checkPointTime records play time at the checkpoint, while Time keeps running.
            checkPointTime = Time;
        }
    }
}
