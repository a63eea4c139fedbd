/*
 * Builds a procedural level: it rolls a sequence of obstacle actions, stamps each action's cell
 * matrix along a moving cursor, scatters enemies, coins and decorations over the recorded empty
 * cells, then converts every spawned GameObject into a Grid and can hand the result to a
 * LevelHolder. Control runs through the CreateNewLevel coroutine, which must run after Init,
 * because Init sizes the action arrays from maxPathLength and seeds UnityEngine.Random. The
 * placement methods share mutable state: the cursor, the gravity and direction flags, and the
 * parallel elements/elementPositions lists that every overlap check scans. Per-object data travels
 * from generation to SetGrid encoded in the red, green and blue channels of each SpriteRenderer's
 * color: trigger type, cosmetic type and upside-down flag.
 */
using System.Collections;

using System.Collections.Generic;

using System.Linq;

using UnityEngine;

using UnityEngine.SceneManagement;

using nl.SOLLETIX.FlippedOut.General;

using nl.SOLLETIX.FlippedOut.LevelObjects;

using nl.SOLLETIX.FlippedOut.Scenes;


using nl.SOLLETIX.Utils.Behaviours;

using nl.SOLLETIX.Utils.Enums;

using Grid = nl.SOLLETIX.FlippedOut.LevelObjects.Grid;



namespace nl.SOLLETIX.FlippedOut.LevelEditing

{

    /// <summary>
    /// Generation component. The required Debugger supplies the LoggingLevel passed to every log
    /// call below.
    /// </summary>
    [RequireComponent(typeof(Debugger))]

    public class LevelGenerator : MonoBehaviour

    {

        //VARIABLES

        //objects to pick: "Edit mode prefabs" and "Entity_Coin"

        private Grid grid;



        /// <summary>
        /// Static tuning values shared by every instance; SetDifficulty overwrites all four.
        /// maxPathLength is also the length of actions and ObstaclePositions, so it must be set
        /// before Init allocates them.
        /// </summary>
        public static int maxPathLength = 10;

        /// <summary>
        /// Base percent chance for a coin on an empty cell, and also the amount added to that
        /// chance after each miss.
        /// </summary>
        public static int collectableFrequency = 1;

        /// <summary>
        /// Base percent chance and per-miss increment for enemies, used the same way as
        /// collectableFrequency.
        /// </summary>
        public static int enemyFrequency = 1;

        /// <summary>
        /// Percent chance per step that the rolled obstacle is replaced by a backtrack.
        /// </summary>
        public static int branchingPathChance = 30;



        /// <summary>
        /// Step added to seed by AbortAndRetry; exposed read-only through MaxLevel.
        /// </summary>
        private static int maxLevel = 1000;

        private LevelHolder lvlHolder;

        /// <summary>
        /// Every GameObject created during generation, keyed by object, with the TriggerType and
        /// cosmetic number given at creation. CreateNewLevel destroys and clears the keys before a
        /// new layout, and SetGrid converts and destroys them.
        /// </summary>
        private readonly Dictionary<GameObject, KeyValuePair<TriggerType, int>> spawnedObjects = new Dictionary<GameObject, KeyValuePair<TriggerType, int>>();



        /// <summary>
        /// When set, testScene replaces the rolled actions; it must hold at least maxPathLength
        /// entries, because the placement loop indexes it up to that bound.
        /// </summary>
        [SerializeField] private bool useTestScene;

        [SerializeField] private int[] testScene;

        /// <summary>
        /// AbortAndRetry does anything only when this is set and the active scene is PCG_Test.
        /// </summary>
        [SerializeField] private bool noOverlap;



        /// <summary>
        /// Path cursor: the cell where the next obstacle starts. Every placement method moves it.
        /// </summary>
        private Vector3 curPosition;

        /// <summary>
        /// Anchor cell of the obstacle being placed, which is the cursor shifted vertically by the
        /// left anchor; ReplaceObstacle may move it again.
        /// </summary>
        private Vector3 startPosition;

        private Vector2 levelSize;

        /// <summary>
        /// Cursor at the moment the last backtrack began; ReplaceObstacle jumps back here when an
        /// obstacle that follows a backtrack cannot fit.
        /// </summary>
        private Vector2 lastBranchPosition;



        /// <summary>
        /// Init sets this to 12, so rolls cover the contiguous ids OBS_WALL through
        /// OBS_MP_VERTICAL.
        /// </summary>
        private int amountOfPossibleObstacles;

        private int amountOfPossibleEnemies;

        private int amountOfPossibleBackgrounds;

        private int amountOfPossibleMidgrounds;



        /// <summary>
        /// Base percent chance for a decoration and the amount added after each miss; Init sets it
        /// to 30.
        /// </summary>
        private int backgroundObjectFrequency;



        /// <summary>
        /// How many earlier obstacles a backtrack could still return to; MustRollAgain refuses a
        /// backtrack when none remain.
        /// </summary>
        private int amountOfBranchingPathOptions;

        /// <summary>
        /// Action currently being rolled or placed; ReplaceObstacle reads it to treat flips
        /// specially.
        /// </summary>
        private int nextAction;

        /// <summary>
        /// True while gravity is flipped at the cursor; it mirrors matrix rows and vertical anchor
        /// offsets.
        /// </summary>
        private bool isInverted;

        /// <summary>
        /// Horizontal placement direction; true means columns run toward +x.
        /// </summary>
        private bool isForwards;

        /// <summary>
        /// True until the first backtrack, so one backtrack may lead back off the start even when
        /// no branch is open.
        /// </summary>
        private bool branchingPathCanBeAtStart;

        private bool layoutIsDone;



        private LevelLoader loader;

        /// <summary>
        /// Action id for each step. Backtracking overwrites consumed entries with 99999 or
        /// OBS_FLIPWALL_EX.
        /// </summary>
        private int[] actions;

        /// <summary>
        /// Cursor position after each step's obstacle was placed; backtracking resumes from these
        /// positions.
        /// </summary>
        private Vector2[] ObstaclePositions;





        /// <summary>
        /// Parallel lists: the value recorded for each generated cell (object index, block type
        /// cast to int, or a placeholder) and its position. They only grow during a run, and every
        /// overlap check scans them linearly.
        /// </summary>
        private List<Vector2> elementPositions;

        private List<int> elements;

        /// <summary>
        /// Index of the step being placed; read by the backtrack scan and by ReplaceObstacle.
        /// </summary>
        private int iterator;



        /// <summary>
        /// Theme indices written into the LevelData.
        /// </summary>
        private int backgroundLevelThemeIndex;

        private int midgroundLevelThemeIndex;



        /// <summary>
        /// Set by ReplaceObstacle when an obstacle cannot be fitted; CreateNewLevel reads it and
        /// resets it.
        /// </summary>
        private bool generationAborted;



        /// <summary>
        /// Handle to the running generation so AbortAndRetry can stop it and start a new one.
        /// </summary>
        private Coroutine levelGenerationCoroutine;



        // Obstacles

        //Regular

        public const int OBS_WALL = 0;

        /// <summary>
        /// Rollable ids must stay contiguous from 0, because rolls use Random.Range(0,
        /// amountOfPossibleObstacles) and rerolls wrap modulo that count.
        /// </summary>
        public const int OBS_FLIP = 1;

        public const int OBS_FALL = 2;

        public const int OBS_FALL_UTURN = 3;

        public const int OBS_PIT = 4;

        public const int OBS_HAZARD_WALL = 5;

        public const int OBS_FLIPWALL = 6;

        public const int OBS_DOUBLE_FLIP = 7;

        public const int OBS_FLIP_UTURN = 8;

        public const int OBS_BOTTOMLESS_PIT = 9;

        public const int OBS_MP_HORIZONTAL = 10;

        public const int OBS_MP_VERTICAL = 11;



        //Variatons

        public const int OBS_CHECKPOINT = 96;

        /// <summary>
        /// The ids 96 to 99 lie outside the roll range, so they appear only by override: checkpoint
        /// and backtrack in GenerateLevelLayOut, FLIPWALL_EX from a consumed FlipWall, and GOAL as
        /// the final nextAction.
        /// </summary>
        public const int OBS_BACKTRACK = 97;

        public const int OBS_FLIPWALL_EX = 98;

        public const int OBS_GOAL = 99;



        // Enemies

        public const int ENM_HORIZONTAL = 0;

        /// <summary>
        /// Enemy ids matched in PickEnemy; any roll other than 0 or 1 gives the chaser.
        /// </summary>
        public const int ENM_VERTICAL = 1;

        public const int ENM_CHASER = 2;

        /// <summary>
        /// Lower bound for each grid dimension in SetGrid.
        /// </summary>
        private const int MINIMUM_LEVEL_SIZE = 7;



        // Cosmetics

        private int enemyChance;

        /// <summary>
        /// Running percent chances. Init sets them to the base frequencies, each miss raises them,
        /// and each successful spawn resets them.
        /// </summary>
        private int collectableChance;

        private int backgroundObjectChance;



        /// <summary>
        /// When useSeed is set, Init seeds UnityEngine.Random with seed, so the same seed and
        /// settings reproduce the same layout and content. seed is written into LevelData either
        /// way.
        /// </summary>
        public static bool useSeed = false;

        public static int seed = 0;

        /// <summary>
        /// Used only to draw fresh seeds for UnityEngine.Random when useSeed is off.
        /// </summary>
        private System.Random random;



        private Debugger debugger;



        public static int MaxLevel => maxLevel;


        void Start()

        {
            //Needed after restart, because of a weird bug during restart.

            Time.timeScale = 1;

            debugger = GetComponent<Debugger>();

            // In the Level_Editor and Home scenes the level is a background: it uses a fixed
            // difficulty, builds Grid_Background, and is never passed to the LevelHolder.
            bool backgroundMode = SceneManager.GetActiveScene().name.Equals("Level_Editor")

                                  || SceneManager.GetActiveScene().name.Equals("Home");

            if (backgroundMode)
            {
                // Must come before Init, which sizes the arrays from maxPathLength. The values are
                // static, so they persist for later levels.
                SetDifficulty(10);
            }

            random = new System.Random();

            Init();

            // Handle kept so AbortAndRetry can stop this coroutine.
            levelGenerationCoroutine = StartCoroutine(CreateNewLevel(backgroundMode));

        }

        public IEnumerator CreateNewLevel(bool isBackground)
        {
            // The lambda both assigns lvlHolder and returns it. UnityEngine.Object's bool
            // conversion ends the wait once a LevelHolder exists in the scene.
            yield return new WaitUntil(() => lvlHolder = FindObjectOfType<LevelHolder>());

            // Only random levels and campaign levels from ID 9 upward are generated; for any other
            // level the coroutine ends without touching anything.
            if (lvlHolder.LevelType == LevelHolder.LEVEL_TYPE.RANDOM ||
                (lvlHolder.LevelType == LevelHolder.LEVEL_TYPE.CAMPAIGN && lvlHolder.levelID >= 9))
            {
                // Init is not called here, so the cursor, the element lists and the chances carry
                // over from any earlier run of this component.
                foreach (GameObject curGameObject in spawnedObjects.Keys)
                {
                    Destroy(curGameObject);
                }

                spawnedObjects.Clear();

                yield return new WaitForEndOfFrame(); //Wait for destruction of the objects

                GenerateLevelLayOut();

                yield return new WaitForEndOfFrame(); //Generate all the levelobjects for the layout

                // AbortAndRetry restarts only under its own scene and flag conditions; otherwise
                // generation continues with the layout as it stands.
                if (generationAborted)
                {
                    generationAborted = false;

                    AbortAndRetry();
                }

                yield return new WaitForEndOfFrame(); //Generate abortion

                AddCollectablesAndEnemies();

                yield return new WaitForEndOfFrame(); //Generate the collectables and enemies and decorations

                // The background flag only selects the grid name.
                SetGrid(isBackground ? "Grid_Background" : "Grid_Generated");

                yield return new WaitForEndOfFrame(); //Set all the objects in the grid so they are visible

                // Background levels are built but kept local.
                if (!isBackground) PassLevelToHolder();
            }

        }

        //Difficulty from 0-100
        public static void SetDifficulty(float difficulty)
        {
            // Examples: difficulty 10 gives path 6, enemy 3, collectable 6, branching 25;
            // difficulty 0 gives 3, 2, 5, 20; difficulty 100 clamps to 20, 10, 10, 50. Casting
            // after the clamp truncates, as in 10/3+3 = 6.33 becoming 6.
            maxPathLength = (int)Mathf.Clamp(difficulty / 3 + 3, 3, 20);
            enemyFrequency = (int)Mathf.Clamp(difficulty / 6 + 2, 2, 10);
            collectableFrequency = (int)Mathf.Clamp(difficulty / 6 + 5, 5, 10);
            branchingPathChance = (int)Mathf.Clamp(difficulty / 2 + 20, 20, 50);
        }

        private void Init()
        {
            // Standard initializations of variables
            curPosition = Vector2.zero;
            // Both arrays take the current maxPathLength, so a later SetDifficulty call has no
            // effect on them until Init runs again.
            actions = new int[maxPathLength];
            ObstaclePositions = new Vector2[maxPathLength];
            amountOfBranchingPathOptions = 0;
            amountOfPossibleObstacles = 12;
            amountOfPossibleEnemies = 3;
            // Background and midground counts come from the loader's sprite lists and bound the
            // theme index rolls below.
            loader = SingletonBehaviour<LevelLoader>.Instance;
            amountOfPossibleBackgrounds = loader.spr_BackGrounds.Count;
            amountOfPossibleMidgrounds = loader.spr_MidGrounds.Count;

            backgroundObjectFrequency = 30;

            isInverted = false;
            isForwards = true;
            generationAborted = false;
            layoutIsDone = false;
            branchingPathCanBeAtStart = true;

            iterator = 0;

            elements = new List<int>();
            elementPositions = new List<Vector2>();

            // Pity chances start at their base values.
            enemyChance = enemyFrequency;
            collectableChance = collectableFrequency;
            backgroundObjectChance = backgroundObjectFrequency;

            // These are drawn before the InitState call below, so they come from whatever state
            // UnityEngine.Random already had, not from seed.
            midgroundLevelThemeIndex = Random.Range(0, amountOfPossibleMidgrounds);
            backgroundLevelThemeIndex = Random.Range(0, amountOfPossibleBackgrounds);

            if (useSeed)
            {
                Random.InitState(seed);
            }
            else
            {
                // Without a seed, a fresh value from System.Random seeds UnityEngine.Random.
                Random.InitState(random.Next(int.MinValue, int.MaxValue));
            }
        }

        private void GenerateLevelLayOut()
        {

            // The start block goes at the origin. Its anchors are 0, so the cursor only advances
            // by the block's width.
            CreateObstacle(Obstacles.PLAYER_START, 0, 0);

            if (!useTestScene)
            {

                for (int i = 0; i < maxPathLength; i++)
                {

                    // Integer Random.Range excludes the upper bound, so this gives 0 to 11.
                    nextAction = Random.Range(0, amountOfPossibleObstacles);



                    if (Random.Range(0, 100) < branchingPathChance) nextAction = OBS_BACKTRACK; // Backtrack

                    // A long path gets a checkpoint at its middle step; for example, maxPathLength
                    // 10 puts it at step 5.
                    if (maxPathLength > 9 && Mathf.Floor(maxPathLength / 2) == i) nextAction = OBS_CHECKPOINT; // Checkpoint



                    while (MustRollAgain(i, nextAction))
                    {

                        // Adds 1 to 10 and wraps modulo 12, so the value always changes. An
                        // overridden backtrack becomes a regular obstacle: 97 + 3 = 100, and 100 %
                        // 12 = 4, a pit.
                        nextAction = (nextAction + Random.Range(1, amountOfPossibleObstacles - 1)) % amountOfPossibleObstacles;

                    }

                    actions[i] = nextAction;



                    // These obstacles set the count to 1 rather than adding to it. A FlipWall adds
                    // 2 because backtracking can return to it twice: first as OBS_FLIPWALL, then
                    // as OBS_FLIPWALL_EX.
                    if (nextAction == OBS_FALL || nextAction == OBS_FALL_UTURN || nextAction == OBS_FLIP_UTURN || nextAction == OBS_DOUBLE_FLIP) amountOfBranchingPathOptions = 1; // Add one branching path

                    if (nextAction == OBS_FLIPWALL) amountOfBranchingPathOptions += 2; // Add two branching paths



                    //Remove one branching path (option to backtrack) if the backtracking is actually chosen.

                    if (nextAction == OBS_BACKTRACK)

                    {

                        // The first backtrack may fall back to the start without using up a branch
                        // when none is open; after that, the start is no longer an option.
                        if (!branchingPathCanBeAtStart || amountOfBranchingPathOptions > 0) amountOfBranchingPathOptions--;

                        branchingPathCanBeAtStart = false;

                    }

                }

            }

            else actions = testScene;



            // Second pass: places the rolled or test actions in order.
            for (int i = 0; i < maxPathLength; i++)

            {

                // Published for the backtrack scan and for ReplaceObstacle.
                iterator = i;

                nextAction = actions[i];

                PickObstacleBasedOnAction(nextAction);

                // Records where the cursor ended after this step, which is where a later backtrack
                // resumes.
                ObstaclePositions[i] = curPosition;

            }



            // Finish afterwards

            nextAction = OBS_GOAL;

            // Moves past the last step, so ReplaceObstacle sees the final action as the previous
            // one.
            iterator++;

            CreateObstacle(Obstacles.FINISH, 1, 0);

            layoutIsDone = true;

        }

        private void AddCollectablesAndEnemies()
        {
            //Create collectables and enemies
            if (!useSeed)
            {
                // With a seed, the random sequence simply continues from the layout pass, keeping
                // content reproducible; without one, it is reseeded.
                Random.InitState(random.Next(int.MinValue, int.MaxValue));
            }
            // Fixed orientation for enemies: each footprint maps row i to y offset i - yLength +
            // 1, so the last row sits on the candidate cell and the rest extend downward. While
            // this is true, Create also marks created objects other than indices 0 and 3 upside
            // down.
            isInverted = true;
            isForwards = true;
            // The count is captured once, so only cells recorded before this loop are candidates.
            // Coins and enemy cells added inside the loop are seen by the overlap checks but are
            // not visited.
            int amountOfElements = elements.Count;
            for (int i = 0; i < amountOfElements; i++)
            {
                // Both rolls are drawn for every element, including non-empty ones, so each
                // element consumes the same amount of the random sequence.
                float enemyRoll = Random.Range(0, 100);
                float collectableRoll = Random.Range(0, 100);
                if (elements[i] == Consts.EMPTY) //Empty placeholder
                {
                    // Pity chance: with enemyFrequency 3 the chance runs 3, 6, 9 and so on after
                    // each miss, reaching 33 after ten misses, and drops back to 3 on a spawn.
                    if (enemyRoll < enemyChance)
                    {
                        int[,] enemy = PickEnemy();
                        if (CheckForEnoughSpace(enemy, elementPositions[i]))
                        {
                            CreateEnemy(enemy, elementPositions[i]);
                            enemyChance = enemyFrequency;
                        }
                        else enemyChance += enemyFrequency;
                    }
                    else enemyChance += enemyFrequency;


                    if (collectableRoll < collectableChance)
                    {
                        // A coin goes only where every recorded element at that position is an
                        // EMPTY placeholder.
                        if (!CheckForOverlap(elementPositions[i], Consts.EMPTY))
                        {
                            // Creating by name records the block type in elements, so later checks
                            // see the coin.
                            spawnedObjects.Add(Create("5 Entity_Coin", elementPositions[i]),
                            new KeyValuePair<TriggerType, int>(TriggerType.PlaySound, 0));
                            collectableChance = collectableFrequency;
                        }
                        else collectableChance += collectableFrequency;
                    }
                    else collectableChance += collectableFrequency;
                }
            }

            //Decorations
            amountOfElements = elements.Count;
            for (int i = 0; i < amountOfElements; i++)
            {
                // Only cells whose recorded value is 0 can receive decorations.
                if (elements[i] == 0)
                {
                    float chance = Random.Range(0, 100);
                    if (chance < backgroundObjectChance)
                    {
                        // Tries the cell above upright, then the cell below upside down.
                        // CreateSprite records nothing in elements, so these checks see blocks,
                        // enemies, coins and placeholders, but not earlier decorations.
                        if (!CheckForOverlap(elementPositions[i] + Vector2.up, Consts.EMPTY))
                        {
                            // Gives 1 to Length inclusive.
                            int cosmeticType = Random.Range(1, loader.LoadableBackgroundSprites.Length + 1);
                            CreateSprite(cosmeticType, elementPositions[i] + Vector2.up, false);

                            backgroundObjectChance = backgroundObjectFrequency;
                        }
                        else if (!CheckForOverlap(elementPositions[i] + Vector2.down, Consts.EMPTY))
                        {
                            int cosmeticType = Random.Range(1, loader.LoadableBackgroundSprites.Length + 1);
                            CreateSprite(cosmeticType, elementPositions[i] + Vector2.down, true);

                            backgroundObjectChance = backgroundObjectFrequency;
                        }
                        else backgroundObjectChance += backgroundObjectFrequency;
                    }
                    else backgroundObjectChance += backgroundObjectFrequency;

                }
            }
        }
        private void SetGrid(string gridName)
        {
            //Custom size 
            float minX = 99999;
            float maxX = -99999;
            float minY = 99999;
            float maxY = -99999;
            foreach (GameObject curGameObject in spawnedObjects.Keys)
            {
                // Null or destroyed keys are left out of the bounds.
                if (curGameObject != null)
                {
                    if (curGameObject.transform.position.x < minX)
                    {
                        minX = curGameObject.transform.position.x;
                    }

                    if (curGameObject.transform.position.x > maxX)
                    {
                        maxX = curGameObject.transform.position.x;
                    }

                    if (curGameObject.transform.position.y < minY)
                    {
                        minY = curGameObject.transform.position.y;
                    }

                    if (curGameObject.transform.position.y > maxY)
                    {
                        maxY = curGameObject.transform.position.y;
                    }
                }
            }

            // Example: objects spanning x from -3 to 12 give width 16; a span of 3 cells is raised
            // to the minimum of 7.
            levelSize.x = Mathf.Max(maxX - minX + 1, MINIMUM_LEVEL_SIZE);
            levelSize.y = Mathf.Max(maxY - minY + 1, MINIMUM_LEVEL_SIZE);

            //Create the grid and set the objects with matching sprites in it (also changes their position to align)
            grid = Grid.CreateGrid((int)levelSize.x, (int)levelSize.y, gridName);

            // Every key is converted (unless skipped) and then destroyed in this loop.
            foreach (GameObject curGameObject in spawnedObjects.Keys)
            {
                // Objects tagged Empty are not converted but are still destroyed below.
                if (!curGameObject.CompareTag("Empty"))
                {
                    // Shifts the level so its lowest corner lands on 0,0, matching the grid just
                    // created.
                    curGameObject.transform.position -= new Vector3(minX, minY, 0);
                    TriggerType triggerType = GetTriggerType(curGameObject);
                    // Upside-down objects get rotation 2 unless their trigger is a move direction,
                    // which sets 0 to 3 instead.
                    int rotation = GetUpsideDown(curGameObject) ? 2 : 0;
                    if (triggerType.Equals(TriggerType.MoveUp))
                    {
                        rotation = 0;
                    }
                    else if (triggerType.Equals(TriggerType.MoveRight))
                    {
                        rotation = 1;
                    }
                    else if (triggerType.Equals(TriggerType.MoveDown))
                    {
                        rotation = 2;
                    }
                    else if (triggerType.Equals(TriggerType.MoveLeft))
                    {
                        rotation = 3;
                    }
                    bool addCosObject = true;
                    if (curGameObject.CompareTag("Cosmetic"))
                    {
                        Cell cosmeticObjectLowerCell = grid.GetCellAt(curGameObject.transform.position - new Vector3(0, grid.TileSize));
                        Cell cosmeticObjectUpperCell = grid.GetCellAt(curGameObject.transform.position + new Vector3(0, grid.TileSize));
                        // A neighbour off the grid wraps to the opposite edge: a missing lower
                        // cell takes the top row, and a missing upper cell takes the bottom row.
                        if (cosmeticObjectLowerCell == null)
                        {
                            cosmeticObjectLowerCell = grid.GetCellAt(new Vector3(curGameObject.transform.position.x, grid.WorldLimitMaxY - grid.TileSize * 0.5f, 0));
                        }
                        if (cosmeticObjectUpperCell == null)
                        {
                            cosmeticObjectUpperCell = grid.GetCellAt(new Vector3(curGameObject.transform.position.x, grid.TileSize * 0.5f, 0));
                        }
                        // A cosmetic on a cell that already has modifier content is dropped.
                        if (grid.GetCellAt(curGameObject.transform.position).ContentOnModifierLayer != null)
                        {
                            addCosObject = false;
                        }
                        else if (cosmeticObjectLowerCell.ContentOnBlockLayer == null)
                        {
                            // Nothing below means the cosmetic hangs upside down. It is dropped if
                            // the cell above holds a modifier, a collectable, the player or the
                            // play-test start.
                            rotation = 2;
                            if (cosmeticObjectUpperCell.ContentOnModifierLayer != null || cosmeticObjectUpperCell.ContentOnBlockLayer?.BlockType == BlockType.Collectable ||
                                cosmeticObjectUpperCell.ContentOnBlockLayer?.BlockType == BlockType.Player || cosmeticObjectUpperCell.ContentOnBlockLayer?.BlockType == BlockType.PlayTestStart)
                            {
                                addCosObject = false;
                            }
                        }
                        else if (cosmeticObjectLowerCell.ContentOnModifierLayer != null ||
                                 cosmeticObjectLowerCell.ContentOnBlockLayer.BlockType == BlockType.Collectable ||
                                 cosmeticObjectLowerCell.ContentOnBlockLayer.BlockType == BlockType.Player ||
                                 cosmeticObjectLowerCell.ContentOnBlockLayer.BlockType == BlockType.PlayTestStart)
                        {
                            // A modifier, collectable, player or start block below also turns the
                            // cosmetic upside down, with the same check on the cell above.
                            rotation = 2;
                            if (cosmeticObjectUpperCell.ContentOnModifierLayer != null || cosmeticObjectUpperCell.ContentOnBlockLayer?.BlockType == BlockType.Collectable ||
                                cosmeticObjectUpperCell.ContentOnBlockLayer?.BlockType == BlockType.Player || cosmeticObjectUpperCell.ContentOnBlockLayer?.BlockType == BlockType.PlayTestStart)
                            {
                                addCosObject = false;
                            }
                        }

                    }
                    if (addCosObject)
                    {
                        LevelObject levelObject = new LevelObject(curGameObject, rotation)
                        {
                            triggerType = triggerType,
                            cosmeticType = GetCosmeticType(curGameObject)
                        };
                        if (curGameObject.CompareTag("Cosmetic"))
                        {
                            // Cosmetics get a random flipped value of 0 or 1.
                            levelObject.flipped = Random.Range(0, 2);
                        }
                        grid.CreateLevelObject(levelObject, curGameObject.transform.position);
                    }
                }
                // The dictionary keeps the destroyed references until the next CreateNewLevel
                // clears it.
                Destroy(curGameObject);
            }
        }

        private void PassLevelToHolder()
        {
            //Create array that represents the grid
            var level = new LevelData(grid)
            {
                ID = seed,
                LevelName = RandomLevelName.GetRandomLevelName(seed),
                CreatorName = seed.ToString(),
                Midground = midgroundLevelThemeIndex,
                Background = backgroundLevelThemeIndex
            };

            // ID, name and creator name come from the static seed even when useSeed is off.
            LogExtensions.Log(LoggingLevel.Info, "Loaded Level with seed: " +

                     seed, debugger.LoggingLevel);

            lvlHolder.Level = level;

        }






        /*=========================================[ OBSTACLE CHOOSE AND CREATION ]=========================================*/

        private void PickObstacleBasedOnAction(int obstacle)
        {

            // Each case stamps an obstacle matrix with a left anchor (vertical offset on entry)
            // and a right anchor (vertical offset on exit). Any id without a case, such as 99999,
            // places nothing and leaves the cursor where it is.
            switch (obstacle)
            {

                case OBS_WALL: //Wall

                    LogExtensions.Log(LoggingLevel.Info, "Creating wall", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.WALL, 0, 1);

                    break;



                case OBS_FLIP: //Flip

                    LogExtensions.Log(LoggingLevel.Info, "Creating flip", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.FLIP, 1, 0);

                    // Gravity flips after placement, so the next obstacle is mirrored.
                    isInverted = !isInverted;

                    break;



                case OBS_FALL: //Fall

                    LogExtensions.Log(LoggingLevel.Info, "Creating fall", debugger.LoggingLevel);

                    // Upright, the fall is anchored 3 cells below the cursor and leaves the cursor
                    // 2 cells lower.
                    CreateObstacle(Obstacles.FALL, 3, -2);
                    break;



                case OBS_FALL_UTURN: //Fall with U-turn

                    LogExtensions.Log(LoggingLevel.Info, "Creating fall with U-turn", debugger.LoggingLevel);

                    // Because reverseAfter is true, the direction flips and the cursor steps one
                    // cell back the other way.
                    CreateObstacle(Obstacles.FALL_WITH_UTURN, 4, -4, true);
                    break;



                case OBS_PIT: //Hazard pit

                    LogExtensions.Log(LoggingLevel.Info, "Creating hazard pit", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.HAZARD_JUMP, 0, 0);
                    break;



                case OBS_HAZARD_WALL: //Hazard wall

                    LogExtensions.Log(LoggingLevel.Info, "Creating hazard wall", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.HAZARD_WALL, 1, 0);
                    break;



                case OBS_FLIPWALL: //FlipWall

                    LogExtensions.Log(LoggingLevel.Info, "Creating I-shaped wall", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.FLIP_WALL, 4, -3);

                    isInverted = !isInverted;

                    break;



                case OBS_DOUBLE_FLIP: //Double flip

                    LogExtensions.Log(LoggingLevel.Info, "Creating double flip", debugger.LoggingLevel);

                    // Double flip and flip U-turn do not toggle gravity here; the toggle happens
                    // when a backtrack returns to them.
                    CreateObstacle(Obstacles.DOUBLE_FLIP, 1, 3);

                    break;



                case OBS_FLIP_UTURN: //Flip with U-turn

                    LogExtensions.Log(LoggingLevel.Info, "Creating flip with U-turn", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.UTURN_FLIP, 1, 3, true);

                    break;



                case OBS_BOTTOMLESS_PIT: //Pit

                    LogExtensions.Log(LoggingLevel.Info, "Creating bottomless pit", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.PIT_JUMP, 0, 0);

                    break;



                case OBS_MP_HORIZONTAL: //MP horizontal

                    LogExtensions.Log(LoggingLevel.Info, "Creating MP hor", debugger.LoggingLevel);

                    // Moving platforms use their own placement, which skips the space check.
                    CreateMovingPlatform(Obstacles.MP_HORIZONTAL, -1, 0);

                    break;



                case OBS_MP_VERTICAL: //MP vertical

                    LogExtensions.Log(LoggingLevel.Info, "Creating MP vert", debugger.LoggingLevel);

                    CreateMovingPlatform(Obstacles.MP_VERTICAL, -4, 4);

                    break;



                case OBS_CHECKPOINT: //Checkpoint

                    LogExtensions.Log(LoggingLevel.Info, "Checkpoint!", debugger.LoggingLevel);

                    CreateObstacle(Obstacles.CHECKPOINT, 0, 0);

                    break;



                case OBS_BACKTRACK: //Backtrack

                    LogExtensions.Log(LoggingLevel.Info, "Creating backtrack", debugger.LoggingLevel);
                    lastBranchPosition = curPosition;
                    // The dead end reverses direction, so the ±3 and ±4 offsets below already
                    // point the new way.
                    CreateObstacle(Obstacles.DEAD_END_WITH_COLLECTABLE, 0, 0, true);

                    // Scans back from the current step for the nearest unconsumed branching
                    // obstacle and resumes the path there.
                    for (int i = iterator; i >= 0; i--)
                    {

                        switch (actions[i])
                        {

                            case OBS_DOUBLE_FLIP:

                                // Resumes 3 cells past that obstacle's recorded end position, with
                                // gravity toggled.
                                curPosition = ObstaclePositions[i] + new Vector2(isForwards ? +3 : -3, 0);

                                isInverted = !isInverted;

                                // 99999 marks the branch as used, so later scans skip it.
                                actions[i] = 99999;

                                return;



                            case OBS_FLIP_UTURN:

                                curPosition = ObstaclePositions[i] + new Vector2(isForwards ? +3 : -3, 0);

                                isInverted = !isInverted;

                                actions[i] = 99999;

                                return;



                            case OBS_FLIPWALL:

                                curPosition = ObstaclePositions[i] + new Vector2(isForwards ? +4 : -4, 0);

                                // The first return to a FlipWall leaves a second branch behind as
                                // OBS_FLIPWALL_EX.
                                actions[i] = OBS_FLIPWALL_EX;

                                return;



                            case OBS_FLIPWALL_EX:

                                isInverted = !isInverted;

                                // The second return toggles gravity, then moves 3 cells vertically
                                // from the recorded end, downward when now inverted.
                                curPosition = ObstaclePositions[i] + new Vector2(0, isInverted ? -3 : 3);

                                actions[i] = 99999;

                                return;



                            case OBS_FALL:

                                curPosition = ObstaclePositions[i] + new Vector2(isForwards ? +3 : -3, 0);

                                isInverted = !isInverted;
                                LogExtensions.Log(LoggingLevel.Info, "*Creating wall*", debugger.LoggingLevel);

                                // A fall branch also places a wall at the resume position.
                                CreateObstacle(Obstacles.WALL, 0, 1);

                                actions[i] = 99999;

                                return;



                            case OBS_FALL_UTURN:

                                curPosition = ObstaclePositions[i] + new Vector2(isForwards ? +3 : -3, 0);

                                actions[i] = 99999;

                                return;

                        }

                    }



                    // When no branch is found, the path continues from the start, leftward from
                    // (-1, 0).
                    isForwards = false;

                    curPosition = new Vector3(-1, 0);

                    break;

            }

        }

        // Matrix obstacles
        private void CreateObstacle(int[,] matrix, int leftAnchor, int rightAnchor, bool reverseAfter = false)
        {
            // Matrix rows run along y and columns along x.
            int xLength = matrix.GetLength(1);
            int yLength = matrix.GetLength(0);


            // The start shifts by leftAnchor toward the floor: downward when upright, upward when
            // inverted.
            startPosition = curPosition + new Vector3(0, isInverted ? leftAnchor : -leftAnchor);

            // Strict space check. ReplaceObstacle may move the start and cursor, flip gravity, or
            // set generationAborted; the stamping below runs either way.
            if (!CheckForEnoughSpace(matrix, xLength, yLength, startPosition))
            {
                ReplaceObstacle(matrix, xLength, yLength, leftAnchor);
            }


            for (int i = 0; i < yLength; i++)
            {
                for (int j = 0; j < xLength; j++)
                {
                    // Row mapping example with yLength 3: upright, row 0 lands at +2 and row 2 at
                    // 0; inverted, row 0 lands at -2. The last row sits on the start either way,
                    // and columns follow the direction.
                    Vector3 pos = startPosition + new Vector3(isForwards ? j : -j, isInverted ? i - yLength + 1 : yLength - i - 1);

                    // EMPTY cells are recorded without an object. Consts.NULL cells are neither
                    // recorded nor created.
                    if (matrix[i, j] == Consts.EMPTY)
                    {
                        elements.Add(matrix[i, j]);
                        elementPositions.Add(pos);
                    }

                    else if (matrix[i, j] != Consts.NULL)
                        spawnedObjects.Add(Create(matrix[i, j], pos),
                            new KeyValuePair<TriggerType, int>(TriggerType.None, 0));
                }
            }
            // After a reversing obstacle the cursor moves one cell in the new direction; otherwise
            // it moves the full width. Either way it shifts vertically by rightAnchor, downward
            // when inverted.
            if (reverseAfter)
            {
                isForwards = !isForwards;
                curPosition += new Vector3(isForwards ? 1 : -1, isInverted ? -rightAnchor : rightAnchor);
            }
            else curPosition += new Vector3(isForwards ? xLength : -xLength, isInverted ? -rightAnchor : rightAnchor);

        }

        // Create
        private GameObject Create(int objectIndex, Vector3 position, int triggerAction = 5)
        {
            // Placeholder values only record the cell and return null.
            if (objectIndex == -99999 || objectIndex == Consts.EMPTY)
            {
                elements.Add(objectIndex);
                elementPositions.Add(position);
                return null;
            }
            // Index 3 or 6 with a direction also spawns object 8 at the same spot, rotated 180
            // degrees about Y, with the opposite trigger: (triggerAction + 2) % 4, so 1 becomes 3.
            // The base object then gets 99999.
            if (objectIndex == 3 || objectIndex == 6)
            {
                if (triggerAction != 5)
                {
                    GameObject cur = Create(8, position, triggerAction);
                    cur.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                    spawnedObjects.Add(cur,
                        new KeyValuePair<TriggerType, int>((TriggerType)((triggerAction + 2) % 4), 0));
                    triggerAction = 99999;
                }

            }
            // objectIndex must be a valid index into LoadableObjects.
            GameObject loadedObject = loader.LoadableObjects[objectIndex];
            GameObject result = Instantiate(loadedObject);
            result.transform.position = position;
            elements.Add(objectIndex);
            elementPositions.Add(position);
            // The color encodings multiply, so each one is applied once per object, starting from
            // the prefab's color.
            SetTriggerType(result, triggerAction);
            SetCosmeticType(result, Consts.NOT_COSMETIC);

            // Indices 0 and 3 never get an upside-down mark; their blue channel keeps the prefab
            // value.
            if (objectIndex != 0 && objectIndex != 3)
            {
                SetUpsideDown(result, isInverted);
            }

            return result;
        }

        //Create with name
        private GameObject Create(string objectName, Vector3 position, int triggerAction = 5)
        {
            GameObject result = null;
            try
            {
                // The name is looked up in Block.Blocks, and that block's prefab is instantiated.
                result = Instantiate(Block.Blocks[objectName].GetPrefab());

                result.transform.position = position;
                // Records the block type cast to int, not an object index.
                elements.Add((int)Block.Blocks[objectName].GetBlockType());
                elementPositions.Add(position);
                SetTriggerType(result, triggerAction);
                SetCosmeticType(result, Consts.NOT_COSMETIC);
            }
            catch (KeyNotFoundException e)
            {
                // A missing name is logged, and the method returns null.
                LogExtensions.Log(LoggingLevel.Info, objectName + " " + e.Message, debugger.LoggingLevel);
            }
            return result;
        }

        private void AbortAndRetry()
        {
            // Outside PCG_Test, or without noOverlap, nothing happens and the caller continues.
            if (SceneManager.GetActiveScene().name != "PCG_Test")
            {
                return;
            }
            if (!noOverlap)
            {
                return;
            }
            // Example: seed 42 becomes 1042. The random sequence changes only when useSeed is set,
            // since Init reseeds from seed only then.
            seed += maxLevel;
            LogExtensions.Log(LoggingLevel.Info, "LEVEL ABORTED - USING NEW SEED (" + seed + ")", debugger.LoggingLevel);
            // Stops the running generation, which is the coroutine that called this method, and
            // starts a new one that is a background only in Level_Editor.
            StopCoroutine(levelGenerationCoroutine);
            foreach (GameObject curGameObject in spawnedObjects.Keys)
            {
                Destroy(curGameObject);
            }

            spawnedObjects.Clear();
            // Resets the cursor, flags, lists and chances before the new run.
            Init();
            levelGenerationCoroutine = StartCoroutine(CreateNewLevel(SceneManager.GetActiveScene().name.Equals("Level_Editor")));
        }

        private void DestroyObjectAtPosition(Vector2 position)
        {
            // Iterates a copy of the keys, because removing from the dictionary while enumerating
            // Keys would throw.
            List<GameObject> objects = spawnedObjects.Keys.ToList<GameObject>();
            foreach (GameObject obj in objects)
            {
                // Exact equality, with the Vector2 widened to z = 0. Player-tagged objects are
                // skipped, and only the first match is removed. Its entry in elements stays in
                // place.
                if (obj.transform.position.Equals(position) && !obj.tag.Equals("Player"))
                {
                    spawnedObjects.Remove(obj);
                    Destroy(obj);
                    break;

                }
            }
        }

        private void ReplaceObstacle(int[,] matrix, int xLength, int yLength, int leftAnchor)
        {
            // True when something other than a wall is recorded at the cursor; one spawned object
            // there is then removed.
            if (CheckForOverlap(curPosition, OBS_WALL))
            {
                DestroyObjectAtPosition(curPosition);
            }

            // Same for the floor-side neighbour: below when upright, above when inverted.
            if (CheckForOverlap(curPosition + new Vector3(0, isInverted ? 1 : -1), OBS_WALL))
            {
                DestroyObjectAtPosition(curPosition + new Vector3(0, isInverted ? 1 : -1));
            }
            spawnedObjects.Add(Create(OBS_WALL, curPosition), new KeyValuePair<TriggerType, int>(TriggerType.None, 0));//Instantiate wall in front
            // The start and cursor step past the new wall.
            startPosition += new Vector3(isForwards ? 1 : -1, 0);
            curPosition += new Vector3(isForwards ? 1 : -1, 0);

            // A flip stops after the wall.
            if (nextAction == OBS_FLIP) return;
            else
            {
                isInverted = !isInverted;
                // Mirrors the start across the cursor line. Example: leftAnchor 3 upright puts the
                // start at y - 3; once gravity is inverted, adding 6 puts it at y + 3.
                startPosition += new Vector3(0, isInverted ? leftAnchor * 2 : -leftAnchor * 2);
                if (!CheckForEnoughSpace(matrix, xLength, yLength, startPosition))
                {
                    // If the previous step was a backtrack, the path returns to the branch point,
                    // reverses, and moves 2 cells before placing.
                    if (actions[iterator - 1] == OBS_BACKTRACK)
                    {
                        curPosition = lastBranchPosition;
                        isForwards = !isForwards;
                        curPosition += new Vector3(isForwards ? 2 : -2, 0);
                        startPosition = curPosition + new Vector3(0, isInverted ? leftAnchor : -leftAnchor);
                        LogExtensions.Log(LoggingLevel.Info, "*No backtrack*", debugger.LoggingLevel);
                    }
                    else
                    {
                        // Otherwise the layout is flagged for CreateNewLevel to handle.
                        generationAborted = true;
                        return;
                    }
                }
            }
        }

        //Enemies
        private int[,] PickEnemy()
        {
            // Uniform over 0 to amountOfPossibleEnemies - 1.
            switch (Random.Range(0, amountOfPossibleEnemies))
            {
                case ENM_HORIZONTAL: //Horizontal enemy
                    return Obstacles.ENEMY_HORIZONTAL;

                case ENM_VERTICAL: //Vertical enemy
                    return Obstacles.ENEMY_VERTICAL;

                default: //Chaser enemy
                    return Obstacles.ENEMY_CHASER;
            }
        }

        private void CreateEnemy(int[,] matrix, Vector3 beginPosition)
        {
            // No enemy within 3.5 units of (0, 1), near the start at the origin. The caller has
            // already passed the space check, so it still resets enemyChance.
            if (Vector3.Distance(beginPosition, Vector3.up) < 3.5f)
            {
                return;
            }
            int xLength = matrix.GetLength(1);
            int yLength = matrix.GetLength(0);
            for (int i = 0; i < yLength; i++)
            {
                for (int j = 0; j < xLength; j++)
                {
                    if (matrix[i, j] != Consts.NULL)
                    {

                        // 5 is the value these methods use for "no direction".
                        int lookingDir = 5;
                        if (matrix[i, j] == 8 || matrix[i, j] == 3)
                        {
                            // For cells 8 or 3: in a single tall column, the top cell faces 3 and
                            // cells from row 2 down face 1; in a single wide row, the first cell
                            // faces 0 and cells from column 2 on face 2. Others, such as row 1 of
                            // a column, keep 5.
                            if (j == 0 && i == 0 && xLength == 1 && yLength > 1)
                            {
                                lookingDir = 3;
                            }
                            else if (j == 0 && i > 1 && xLength == 1 && yLength > 1)
                            {
                                lookingDir = 1;
                            }
                            else if (j == 0 && i == 0 && xLength > 1 && yLength == 1)
                            {
                                lookingDir = 0;
                            }
                            else if (j > 1 && i == 0 && xLength > 1 && yLength == 1)
                            {
                                lookingDir = 2;
                            }
                        }

                        // The non-short-circuit & draws Random.Range for every non-NULL cell, so
                        // the random sequence does not depend on cell values.
                        if (matrix[i, j] == 8 & Random.Range(0, 100) < collectableChance)
                        {
                            // The coin uses the fixed offset that matches the inverted, forward
                            // mapping set by AddCollectablesAndEnemies.
                            spawnedObjects.Add(Create("5 Entity_Coin", beginPosition + new Vector3(j, i - yLength + 1), lookingDir),
                                new KeyValuePair<TriggerType, int>((TriggerType)lookingDir, 0));
                            collectableChance = collectableFrequency;
                        }
                        Vector3 pos = beginPosition + new Vector3(isForwards ? j : -j, isInverted ? i - yLength + 1 : yLength - i - 1);

                        GameObject go = Create(matrix[i, j], pos, lookingDir);
                        // Placeholders return null and are not registered.
                        if (go != null)
                        {
                            spawnedObjects.Add(go, new KeyValuePair<TriggerType, int>((TriggerType)lookingDir, 0));
                        }

                    }
                }
            }
        }

        //Moving platform
        private void CreateMovingPlatform(int[,] matrix, int leftAnchor, int rightAnchor)
        {
            int xLength = matrix.GetLength(1);
            int yLength = matrix.GetLength(0);
            startPosition = curPosition + new Vector3(0, isInverted ? leftAnchor : -leftAnchor);
            // When yLength is exactly 3 both shifts apply: +4 then -2, a net +2.
            if (isInverted && yLength >= 3)
            {
                startPosition += Vector3.up * 4;
            }
            if (isInverted && yLength <= 3)
            {
                startPosition += Vector3.down * 2;
            }
            // Going backwards, a wide platform shifts 4 cells left.
            if (!isForwards && xLength >= 3)
            {
                startPosition += Vector3.left * 4;
            }
            for (int i = 0; i < yLength; i++)
            {
                for (int j = 0; j < xLength; j++)
                {
                    if (matrix[i, j] != Consts.NULL)
                    {
                        int lookingDir = 5;
                        if (matrix[i, j] == 8 || matrix[i, j] == 6)
                        {
                            // For cells 8 or 6: in a tall matrix, the top two rows face 3 and rows
                            // from 3 on face 1; in a wide matrix, the left two columns face 0 and
                            // columns from 3 on face 2. Square matrices keep 5.
                            if (j < 2 && i < 2 && xLength < yLength)
                            {
                                lookingDir = 3;
                            }
                            else if (j < 2 && i > 2 && xLength < yLength)
                            {
                                lookingDir = 1;
                            }
                            else if (j < 2 && i < 2 && xLength > yLength)
                            {
                                lookingDir = 0;
                            }
                            else if (j > 2 && i < 2 && xLength > yLength)
                            {
                                lookingDir = 2;
                            }
                        }
                        // A fixed offset, not mirrored by direction or gravity as in
                        // CreateObstacle.
                        GameObject go = Create(matrix[i, j], startPosition + new Vector3(j, i - yLength + 1), lookingDir);
                        if (go != null)
                        {
                            spawnedObjects.Add(go, new KeyValuePair<TriggerType, int>((TriggerType)lookingDir, 0));
                        }
                    }
                }
            }
            // The cursor advances as in CreateObstacle without reversal.
            curPosition += new Vector3(isForwards ? xLength : -xLength, isInverted ? -rightAnchor : rightAnchor);
        }

        private void CreateSprite(int cosmeticType, Vector3 position, bool isUpsideDown)
        {
            int index = 0;
            // Weighted pick. With weights 2, 1, 1 (total 4) and a roll of 2.5, the running sum
            // goes 2 then 3, giving index 1. The index never passes the last entry. The chosen
            // prefab does not depend on cosmeticType, which is only encoded in green.
            var res = Random.value * loader.TotalDecorationSpawnWeight;
            float sumWeights = loader.Decorations[0].m_Weight;
            while (res > sumWeights && index < loader.Decorations.Length - 1)
            {
                index++;
                sumWeights += loader.Decorations[index].m_Weight;
            }
            GameObject toSpawn = Instantiate(loader.Decorations[index].m_GameObject);
            SetTriggerType(toSpawn, 5);
            SetCosmeticType(toSpawn, cosmeticType);
            SetUpsideDown(toSpawn, isUpsideDown);
            spawnedObjects.Add(toSpawn, new KeyValuePair<TriggerType, int>(TriggerType.None, cosmeticType));
            toSpawn.transform.position = position;
        }
        /// <summary>
        /// Returns true to reject a roll.
        /// </summary>
        private bool MustRollAgain(int iterator, int nextAction)
        {

            // To prevent too many consecutive moves in one direction.

            if (iterator > 1 && nextAction == actions[iterator - 1] && nextAction == actions[iterator - 2]) return true;



            // Rejects alternation: with 4, 7, 4 behind, a 7 is rerolled.
            if (iterator > 2 && nextAction == actions[iterator - 2] && actions[iterator - 1] == actions[iterator - 3]) return true;



            if (iterator == 0)

            {

                // No backtrack or uturns for the first obstacle

                if (nextAction == OBS_BACKTRACK || nextAction == OBS_FALL_UTURN) return true;

            }

            else

            {

                // No U-turn behind fall.

                if (actions[iterator - 1] == OBS_FALL)

                {

                    if (nextAction == OBS_FALL || nextAction == OBS_FALL_UTURN) return true;

                }



                // No U-turn behind fall with U-turn.

                if (actions[iterator - 1] == OBS_FALL_UTURN)

                {

                    if (nextAction == OBS_FALL || nextAction == OBS_FALL_UTURN) return true;

                }



                // No bottomless pit behind regular pit.

                if (actions[iterator - 1] == OBS_PIT && nextAction == OBS_BOTTOMLESS_PIT) return true;



                // No double backtrack

                if (actions[iterator - 1] == OBS_BACKTRACK && nextAction == OBS_BACKTRACK) return true;



                // No double FlipWalls, as they will always intersect.

                if (actions[iterator - 1] == OBS_FLIPWALL && nextAction == OBS_FLIPWALL) return true;

            }



            // To prevent too many consecutive moves to another direction.

            if (iterator > 2 && nextAction == actions[iterator - 1] && actions[iterator - 2] == actions[iterator - 3]) return true;

            // Together with the check above, 3, 3, 6 followed by 6 and 6, 2, 6 followed by 6 are
            // both rerolled.
            if (iterator > 2 && nextAction == actions[iterator - 1] && nextAction == actions[iterator - 3]) return true;



            // No backtrack if there is nowhere to backtrack to.

            if (nextAction == OBS_BACKTRACK && amountOfBranchingPathOptions <= 0 && !branchingPathCanBeAtStart) return true;



            // No rule matched; the roll is kept.
            return false;

        }


        /// <summary>
        /// Uses the same cell mapping as CreateObstacle and returns false on the first cell that
        /// overlaps.
        /// </summary>
        private bool CheckForEnoughSpace(int[,] matrix, int xLength, int yLength, Vector3 startPosition, bool ignoreEmpty = false)
        {
            for (int i = 0; i < yLength; i++)
            {
                for (int j = 0; j < xLength; j++)
                {
                    Vector3 pos = startPosition + new Vector3(isForwards ? j : -j, isInverted ? i - yLength + 1 : yLength - i - 1);
                    if (CheckForOverlap(pos, matrix[i, j], ignoreEmpty)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Lenient variant used for enemies: EMPTY placeholders can be overwritten.
        /// </summary>
        private bool CheckForEnoughSpace(int[,] matrix, Vector3 startPosition)
        {
            return CheckForEnoughSpace(matrix, matrix.GetLength(1), matrix.GetLength(0), startPosition, true);
        }

        private bool CheckForOverlap(Vector3 position, int element, bool ignoreEmpty = false)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                // Only exact coordinate matches count.
                if (elementPositions[i].x != position.x || elementPositions[i].y != position.y) continue;

                // Lenient mode: existing 8 or 1 always blocks, 8 blocks on -99999, and a different
                // non-EMPTY value blocks unless the new value is -99999. Strict mode: any recorded
                // value different from the new one blocks, unless the new value is Consts.NULL.
                if (ignoreEmpty)
                {
                    if (elements[i] == 8 || elements[i] == 1) return true;
                    if (element == 8 && elements[i] == -99999) return true;
                    if (element != elements[i] && elements[i] != Consts.EMPTY && element != -99999) return true;
                }
                else if (element != elements[i] && element != Consts.NULL) return true;
            }
            // An unrecorded position never overlaps.
            return false;
        }

        private void SetTriggerType(GameObject obj, int type)
        {
            SpriteRenderer component = obj.GetComponent<SpriteRenderer>();
            if (component != null)
            {
                // Stores the type in red. Unity Color does not clamp, so a red of 1 times 3 stays
                // 3 and GetTriggerType reads 3. This needs red to start at 1 and be set once.
                component.color *= new Color(type, 1f, 1f);
            }
        }

        private TriggerType GetTriggerType(GameObject obj)
        {
            if (obj.GetComponent<SpriteRenderer>() == null) return TriggerType.None;
            // Truncates the channel value to an int.
            return (TriggerType)(int)obj.GetComponent<SpriteRenderer>().color.r;
        }

        private void SetCosmeticType(GameObject obj, int type)
        {
            // Stores the cosmetic type in green, under the same single-multiply rule.
            if (obj.GetComponent<SpriteRenderer>() != null) obj.GetComponent<SpriteRenderer>().color *= new Color(1, type, 1);
        }

        private int GetCosmeticType(GameObject obj)
        {
            if (obj.GetComponent<SpriteRenderer>() == null) return Consts.NOT_COSMETIC;
            return (int)obj.GetComponent<SpriteRenderer>().color.g;
        }

        private void SetUpsideDown(GameObject obj, bool isUpsideDown)
        {
            // Blue becomes 2 or 0. GetUpsideDown tests for exactly 2, so it reads true only when
            // the prefab's blue was 1.
            if (obj.GetComponent<SpriteRenderer>() != null) obj.GetComponent<SpriteRenderer>().color *= new Color(1, 1, isUpsideDown ? 2 : 0);
        }

        private bool GetUpsideDown(GameObject obj)
        {
            if (obj.GetComponent<SpriteRenderer>() == null) return false;
            else return obj.GetComponent<SpriteRenderer>().color.b == 2;
        }
    }
}
