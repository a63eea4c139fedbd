// The shared game assets: the Block catalogue (Resources "Blocks/<key>"), the player prefab and the
// prefabs its scripts instantiate, the popups (Resources "UI/..."), background and midground sprites,
// the fading shader; and the game scenes' own prefabs (sound pool objects, highscore row, chest
// particles, level limit). Scene objects that several builders need (LevelLoader, ParallaxManager,
// AudioManager with its pools, the persistent SceneLoader) are made by the Create* factories here.
using System;
using System.Collections.Generic;
using System.Reflection;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;
using nl.SOLLETIX.FlippedOut.Scenes;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Parallax;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.Utils.Enums;
using Assets.Flipped_Out.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using LevelBlock = nl.SOLLETIX.FlippedOut.LevelObjects.Block;

namespace Player
{
    public static partial class Assets
    {
        /// <summary>The game's own layer of solid blocks (see the LayerMask table).</summary>
        public static readonly int TerrainLayer = LayerMask.NameToLayer("Terrain");

        /// <summary>The tags of the pooled sounds that the game's AudioManager plays.</summary>
        public static readonly string[] SoundTags =
        {
            "Allkeys", "Begin", "Button", "Checkpoint", "Death", "Flip", "Footstep", "Jump", "Moving", "Pickup",
            "Remove", "Rotate", "Undo", "Win", "Wind", "Place", "Select", "Deselect", "Soundcheck"
        };

        /// <summary>
        /// Filled only by RegisterBlock and keyed by the full catalogue key, number prefix
        /// included. It holds the same Block objects that are registered under
        /// "Blocks/&lt;key&gt;", and a second registration of a key replaces the first.
        /// </summary>
        static readonly Dictionary<string, LevelBlock> s_blocks = new Dictionary<string, LevelBlock>();

        /// <summary>The Block registered under that key ("0 Block_Solid", ...).</summary>
        public static LevelBlock Block(string key) { return s_blocks[key]; }

        /// <summary>The real player (PlayerPlaceholder.playerPrefab).</summary>
        public static GameObject PlayerPrefab { get; private set; }
        /// <summary>The two warp copies of the player that InfiniteCamera makes (child 0 sprite, child 1 shadow).</summary>
        public static GameObject FakeWarpPrefab { get; private set; }
        /// <summary>One parallax layer element (ParallaxManager.elementPrefab).</summary>
        public static GameObject ParallaxElementPrefab { get; private set; }
        /// <summary>The bar that marks a level's limits (InfiniteCamera.levelLimit).</summary>
        public static GameObject LevelLimitPrefab { get; private set; }
        /// <summary>LevelLoader.pf_LoadableObjects: the generator's obstacle codes index it.</summary>
        public static GameObject[] LoadableObjects { get; private set; }
        /// <summary>LevelLoader.m_Decoration: the cosmetic blocks the generator scatters, with weights.</summary>
        public static LevelLoader.Spawnable[] Decorations { get; private set; }
        /// <summary>LevelLoader.spr_BackgroundObjects: the cosmetic types a generated decoration may take.</summary>
        public static Sprite[] BackgroundObjectSprites { get; private set; }
        /// <summary>The sound object of each pool, by tag.</summary>
        public static Dictionary<string, GameObject> SoundPrefabs { get; } = new Dictionary<string, GameObject>();
        /// <summary>One row of the finish screen's highscore list (GameUIController.highscoreElement).</summary>
        public static HighscoreElement HighscoreElementPrefab { get; private set; }

        /// <summary>
        /// Order matters here. Player() must run before Blocks(), because the player placeholder
        /// block copies PlayerPrefab into its PlayerPlaceholder and would otherwise get null.
        /// Sprites() and Blocks() also fill the arrays that CreateLevelLoader hands to each
        /// LevelLoader, so that factory needs Common to have run first.
        /// </summary>
        static partial void Common()
        {
            Sprites();
            ParallaxElementPrefab = ParallaxElement();
            PlayerPrefab = Player();
            FakeWarpPrefab = FakeWarp();
            Blocks();
            Popups();
            // Shader.Find returns null when no shader of that name is loaded, and in that case
            // null is what gets passed to Register.
            Resources.Register("Shaders/fading", Shader.Find("Hidden/Fading"));
        }

        /// <summary>
        /// Must run before CreateAudioManager, which reads SoundPrefabs for every tag and throws
        /// KeyNotFoundException for any tag not yet filled in.
        /// </summary>
        static partial void GameAssets()
        {
            // Makes one prefab per entry of SoundTags, so adding a tag there is enough for both
            // this map and the pools that CreateAudioManager makes.
            foreach (string tag in SoundTags) SoundPrefabs[tag] = SoundObject(tag);
            HighscoreElementPrefab = HighscoreRow();
            LevelLimitPrefab = Build.Prefab("LevelLimit");
            LevelLimitPrefab.AddComponent<SpriteRenderer>().sprite = NamedSprite("LevelLimit");
        }

        // ---------------------------------------------------------------- sprites

        /// <summary>A blank sprite of its own (a name, a small texture), one world unit wide at its pixels per unit.</summary>
        public static Sprite NamedSprite(string name, int width = 4, int height = 4)
        {
            // The pivot is at the centre and there are 4 pixels per unit. The default 4×4 texture
            // therefore spans 1×1 world units, and a 16×9 one spans 4×2.25. Each call makes a new
            // texture, so two sprites with the same name are still separate objects.
            var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 4f);
            sprite.name = name;
            return sprite;
        }

        static void Sprites()
        {
            // Makes three background/midground pairs, indices 0 to 2. Backgrounds are 16×9 pixels
            // (4×2.25 units) and midgrounds 16×4 pixels (4×1 units).
            for (int i = 0; i < 3; i++)
            {
                Resources.Register("Sprites/Backgrounds/Background_" + i, NamedSprite("Background_" + i, 16, 9));
                Resources.Register("Sprites/Midgrounds/Midground_" + i, NamedSprite("Midground_" + i, 16, 4));
            }
            // Uses the same order (grass, mushroom, rock) as the Decorations array built in
            // Blocks().
            BackgroundObjectSprites = new[] { NamedSprite("Grass"), NamedSprite("Mushroom"), NamedSprite("Rock") };
        }

        static TileSetAsset TileSet(string name)
        {
            var tileSet = ScriptableObject.CreateInstance<TileSetAsset>();
            tileSet.name = name + "_TileSet";
            // Makes one sprite for each value 0 to 15 of the four-bit mask, named like Solid_5,
            // plus a fallback named after the tile set alone. Both are set by field name.
            var tiles = new Sprite[16];
            for (int mask = 0; mask < tiles.Length; mask++) tiles[mask] = NamedSprite(name + "_" + mask);
            Build.Set(tileSet, "tiles", tiles);
            Build.Set(tileSet, "fallback", NamedSprite(name));
            return tileSet;
        }

        // ---------------------------------------------------------------- blocks

        /// <summary>A block's prefab: a blank sprite, a box collider (a trigger for things walked through), tag and layer.</summary>
        static GameObject BlockPrefab(string name, string tag, bool solid, bool collider = true)
        {
            var go = Build.Prefab(name);
            go.tag = tag;
            // Only solid blocks join the Terrain layer. That is the one layer in the mask given to
            // the player's CollisionState, its Flip shadowCast and its crush check.
            if (solid) go.layer = TerrainLayer;
            go.AddComponent<SpriteRenderer>().sprite = NamedSprite(name);
            // Solid blocks get a blocking collider and all others a trigger. With collider false
            // there is no BoxCollider2D at all, so the GetComponent<BoxCollider2D>() calls below
            // are only made on blocks built with the default true.
            if (collider) go.AddComponent<BoxCollider2D>().isTrigger = !solid;
            return go;
        }

        static LevelBlock RegisterBlock(string key, BlockType type, ContentType content, GameObject prefab,
            LevelBlock.RotateOptions rotation, TileSetAsset tileSet = null, bool canFlip = true, bool hidden = false)
        {
            // Builds the Block asset by setting its fields by name. It then publishes the same
            // object twice: to Resources under "Blocks/<key>", and to s_blocks for Block(key).
            var block = ScriptableObject.CreateInstance<LevelBlock>();
            Build.Set(block, "blockType", type);
            Build.Set(block, "contentType", content);
            Build.Set(block, "prefab", prefab);
            Build.Set(block, "tileSet", tileSet);
            // prefab must not be null, because its name is read here to name the editor preview
            // sprite, e.g. Preview_Solid.
            Build.Set(block, "editorPreview", NamedSprite("Preview_" + prefab.name));
            Build.Set(block, "dontShowInEditor", hidden);
            Build.Set(block, "rotationType", rotation);
            Build.Set(block, "canFlip", canFlip);
            Resources.Register("Blocks/" + key, block);
            s_blocks[key] = block;
            return block;
        }

        static void Blocks()
        {
            // Keys carry their number in front, 0 to 17, and are registered in that order.
            var R90 = LevelBlock.RotateOptions.Rotate90;
            var R180 = LevelBlock.RotateOptions.Rotate180;
            var None = LevelBlock.RotateOptions.NoRotation;

            var solid = BlockPrefab("Solid", "Terrain", true);
            RegisterBlock("0 Block_Solid", BlockType.Solid, ContentType.Structure, solid, None, TileSet("Solid"));

            var placeholder = BlockPrefab("Player", "Player", false, false);
            // Reads PlayerPrefab, so Player() must already have run (see Common).
            Build.Set(placeholder.AddComponent<PlayerPlaceholder>(), "m_playerPrefab", PlayerPrefab);
            RegisterBlock("1 Entity_Player", BlockType.Player, ContentType.Entities, placeholder, R180);

            var goal = BlockPrefab("Finish", "Finish", false);
            var chest = goal.AddComponent<ChestScript>();
            Build.Set(chest, "openChestSprite", NamedSprite("ChestOpen"));
            var particles = Build.Prefab("ChestParticles");
            particles.AddComponent<SpriteRenderer>().sprite = NamedSprite("ChestParticles");
            Build.Set(chest, "particleEffect", particles);
            chest.MainGame = true;
            RegisterBlock("2 Entity_Goal", BlockType.Goal, ContentType.Entities, goal, R180);

            var hazard = BlockPrefab("Enemy", "Enemy", false);
            // Shrinks the hazard's trigger to 0.8×0.8, leaving 0.1 units free on each side of the
            // one-unit block sprite.
            hazard.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            RegisterBlock("3 Block_Hazard", BlockType.Hazard, ContentType.Entities, hazard, R90);

            var trigger = BlockPrefab("Trigger", "Trigger", false, false);
            // The trigger modifier has no collider of its own and is registered with canFlip
            // false.
            trigger.AddComponent<Trigger>().Type = ModifierType.Trigger;
            RegisterBlock("4 Modifier_Trigger", BlockType.Trigger, ContentType.Interaction, trigger, None, null, false);

            var coin = BlockPrefab("Collectable", "Collectable", false);
            coin.AddComponent<CollectibleCoin>().warpFakeCoins = new List<GameObject>();
            RegisterBlock("5 Entity_Coin", BlockType.Collectable, ContentType.Entities, coin, None, null, false);

            var noGo = BlockPrefab("NoGoBlock", "NoGoBlock", true);
            RegisterBlock("6 Block_NoGo", BlockType.NoGoBlock, ContentType.Structure, noGo, None);

            var playTest = BlockPrefab("PlayTestStart", "PlayTestStart", false, false);
            RegisterBlock("7 Entity_PlaytestSpawn", BlockType.PlayTestStart, ContentType.Entities, playTest, R180);

            var waypoint = BlockPrefab("Waypoint", "Waypoint", false, false);
            var wp = waypoint.AddComponent<Waypoint>();
            Build.Set(wp, "spr_Master", NamedSprite("WaypointMaster"));
            Build.Set(wp, "spr_Child", NamedSprite("WaypointChild"));
            wp.Type = ModifierType.Waypoint;
            // The generator's waypoints each start a group; the editor and level files set masters themselves.
            wp.IsMaster = true;
            // Registered with BlockType.Trigger, like the trigger modifier. The two are told apart
            // by the ModifierType set on their component, not by block type.
            RegisterBlock("8 Modifier_Waypoint", BlockType.Trigger, ContentType.Interaction, waypoint, R90, null, false);

            // The gate: its own Trigger opens it once all keys (coins) are collected; the modifier
            // above turns any other block into one.
            var gate = BlockPrefab("TriggerBlock", "Terrain", true);
            gate.AddComponent<Trigger>().Type = ModifierType.Trigger;
            // Unlike the modifier, the gate is a solid block tagged Terrain, with a blocking
            // collider and its own BlockType.TriggerBlock.
            RegisterBlock("9 Block_Trigger", BlockType.TriggerBlock, ContentType.Structure, gate, None);

            var oneWay = BlockPrefab("OneWayBlock", "Terrain", true);
            // Unity's PlatformEffector2D acts only on colliders marked usedByEffector, so without
            // this flag the effector added next would do nothing.
            oneWay.GetComponent<BoxCollider2D>().usedByEffector = true;
            oneWay.AddComponent<PlatformEffector2D>();
            RegisterBlock("10 Block_OneWay", BlockType.OneWay, ContentType.Structure, oneWay, R90);

            var checkpoint = BlockPrefab("Checkpoint", "Checkpoint", false);
            var cp = checkpoint.AddComponent<CollectibleCheckpoint>();
            Build.Set(cp, "checkedCheckpoint", NamedSprite("CheckpointChecked"));
            cp.MainGame = true;
            cp.warpFakeCheckpoints = new List<SpriteRenderer>();
            RegisterBlock("11 Checkpoint", BlockType.Checkpoint, ContentType.Entities, checkpoint, R180);

            var grass = Decoration("Grass");
            RegisterBlock("12 Decoration_Grass", BlockType.Cosmetic, ContentType.Decoration, grass, R180);
            var mushroom = Decoration("Mushroom");
            mushroom.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            var m = mushroom.AddComponent<Mushroom>();
            Build.Set(m, "minAnimationDelay", 2f);
            Build.Set(m, "maxAnimationDelay", 6f);
            m.warpFakeMushrooms = new List<GameObject>();
            RegisterBlock("13 Decoration_Mushroom", BlockType.Cosmetic, ContentType.Decoration, mushroom, R180);

            // The player has no OnJumpInputDown receiver, so the trampoline stays out of the editor.
            var trampoline = BlockPrefab("Trampoline", "Terrain", true);
            trampoline.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            Build.Set(trampoline.AddComponent<Trampoline>(), "propultionForce", 10f);
            // Registered as BlockType.Solid with its own tile set. It is also absent from
            // LoadableObjects below.
            RegisterBlock("14 Block_Trampoline", BlockType.Solid, ContentType.Structure, trampoline, R90, TileSet("Trampoline"), true, true);

            var falseFloor = BlockPrefab("FalseFloor", "Terrain", true);
            // FalseFloor acts on its trigger: one a little taller than the block, so that a player standing on it (or under it) touches it.
            var crumble = falseFloor.AddComponent<BoxCollider2D>();
            crumble.isTrigger = true;
            // A height of 1.2, centred on the one-unit block, reaches 0.1 above and 0.1 below it,
            // while the width stays 1.
            crumble.size = new Vector2(1f, 1.2f);
            var rocks = Build.Prefab("FalseFloorRocks");
            rocks.AddComponent<SpriteRenderer>().sprite = NamedSprite("FalseFloorRocks");
            rocks.AddComponent<FadeOutAndDestroy>().fadeOutTimer = 1f;
            falseFloor.AddComponent<FalseFloor>().particles = rocks;
            // Also registered as BlockType.Solid with a tile set; only its FalseFloor component
            // sets it apart from the plain solid block.
            RegisterBlock("15 Block_FalseFloor", BlockType.Solid, ContentType.Structure, falseFloor, None, TileSet("FalseFloor"));

            var rock = Decoration("Rock");
            RegisterBlock("16 Decoration_Rock", BlockType.Cosmetic, ContentType.Decoration, rock, R180);

            var chaser = BlockPrefab("Chasing Enemy", "Chaser", false);
            // A trigger rather than solid, with a kinematic body, so forces and collisions do not
            // move it. EnemyBehaviour gets TriggerDistance 4 and Speed 1.5 by field name.
            chaser.AddComponent<Rigidbody2D>().isKinematic = true;
            var enemy = chaser.AddComponent<EnemyBehaviour>();
            Build.Set(enemy, "TriggerDistance", 4f);
            Build.Set(enemy, "Speed", 1.5f);
            RegisterBlock("17 Entity_Chaser", BlockType.Chaser, ContentType.Entities, chaser, None);

            // The generator's object codes (Obstacles): 0 solid, 1 player, 2 goal, 3 hazard, 4 the gate
            // before the goal, 5 coin (key), 6 no-go, 8 waypoint, 10 chaser, 11 checkpoint.
            LoadableObjects = new[] { solid, placeholder, goal, hazard, gate, coin, noGo, playTest, waypoint, oneWay, chaser, checkpoint };
            // LoadableObjects above also fills the gaps that the code list leaves: index 7 is the
            // playtest spawn and index 9 the one-way block. Because codes are positions,
            // reordering that array changes what every code loads. Trampoline, false floor and the
            // decorations are not in it. In the weights below, grass counts 3, rock 2 and mushroom
            // 1, out of a total of 6.
            Decorations = new[]
            {
                new LevelLoader.Spawnable { m_GameObject = grass, m_Weight = 3f },
                new LevelLoader.Spawnable { m_GameObject = mushroom, m_Weight = 1f },
                new LevelLoader.Spawnable { m_GameObject = rock, m_Weight = 2f },
            };
        }

        static GameObject Decoration(string name)
        {
            // Every decoration is tagged Cosmetic, stays on the default layer, has no collider and
            // carries an UnparentDecoration component.
            var go = BlockPrefab(name, "Cosmetic", false, false);
            go.AddComponent<UnparentDecoration>();
            return go;
        }

        // ---------------------------------------------------------------- the player

        static GameObject Player()
        {
            var go = Build.Prefab("Player");
            go.tag = "Player";
            // Placed kinematic; GameController makes it dynamic once the level is set up.
            var body = go.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            // The collider is 0.8 wide and 0.9 tall, a little under the one-unit player sprite.
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.9f);
            Build.Set(go.AddComponent<Debugger>(), "loggingLevel", LoggingLevel.Release);
            go.AddComponent<InputState>();
            // The mask has only the Terrain bit set; with Terrain as layer 8, for example, it
            // would be 1 << 8 = 256. NameToLayer gives -1 for an unknown name, and 1 << -1 in C#
            // equals 1 << 31, so the mask would then hold only layer 31.
            Build.Set(go.AddComponent<CollisionState>(), "collisionLayer", (LayerMask)(1 << TerrainLayer));
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();

            var walk = go.AddComponent<Walk>();
            Build.Set(walk, "inputButtons", new[] { Buttons.Left, Buttons.Right });
            Build.Set(walk, "acceleration", 20f);
            Build.Set(walk, "maxSpeed", 5f);
            var face = go.AddComponent<FaceDirection>();
            Build.Set(face, "inputButtons", new[] { Buttons.Left, Buttons.Right });
            var stick = go.AddComponent<StickToWall>();
            Build.Set(stick, "wallDrag", 5f);
            // StickToWall and WallJump are handed the very Walk and FaceDirection instances added
            // above, so those must be created before them.
            Build.Set(stick, "disableScripts", new MonoBehaviour[] { walk });
            var wallJump = go.AddComponent<WallJump>();
            Build.Set(wallJump, "inputButtons", new[] { Buttons.A });
            Build.Set(wallJump, "disableScripts", new MonoBehaviour[] { walk, face });
            var manager = go.AddComponent<PlatformerEntityManager>();
            // Flip is never added by name here, so this lookup must come after the components
            // added above. GetComponent gives null if none of them brought a Flip along.
            var flip = go.GetComponent<Flip>();
            Build.Set(flip, "inputButtons", new[] { Buttons.B });
            Build.Set(flip, "shadowCast", (LayerMask)(1 << TerrainLayer));
            go.AddComponent<Land>();
            go.AddComponent<Warp>();

            // Child 0 is the sprite and child 1 the landing shadow (hidden until there is ground).
            var sprite = Build.Object("Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>().sprite = NamedSprite("PlayerSprite");
            var shadow = Build.Object("Shadow", go.transform);
            shadow.AddComponent<SpriteRenderer>().sprite = NamedSprite("PlayerShadow");
            shadow.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            shadow.SetActive(false);

            Build.Set(manager, "PlayerShadow", shadow);
            Build.Set(manager, "crushingCheckSize", 0.1f);
            // The crush check uses a check size of 0.1 and the same Terrain-only mask as collision
            // and flip.
            Build.Set(manager, "crushLayers", new LayerMask[] { 1 << TerrainLayer });
            return go;
        }

        /// <summary>ControllerInputManager.inputs: its element type is private to the script.</summary>
        internal static Array AxisInputs(params (string axis, float off, Buttons button, Condition condition)[] entries)
        {
            // InputAxisState is private, so it is reached by reflection. GetNestedType returns
            // null if there is no non-public nested type of that name, and Array.CreateInstance
            // then throws.
            Type type = typeof(ControllerInputManager).GetNestedType("InputAxisState", BindingFlags.NonPublic);
            // The array is typed with that element type rather than object, so it can stand as the
            // inputs field's value without conversion.
            var array = Array.CreateInstance(type, entries.Length);
            for (int i = 0; i < entries.Length; i++)
            {
                // Activator needs a parameterless constructor, which a struct always has. GetField
                // without binding flags finds only public fields, so these four must be public on
                // the nested type.
                object entry = Activator.CreateInstance(type);
                type.GetField("axisName").SetValue(entry, entries[i].axis);
                type.GetField("offValue").SetValue(entry, entries[i].off);
                type.GetField("button").SetValue(entry, entries[i].button);
                type.GetField("condition").SetValue(entry, entries[i].condition);
                // If the element type is a struct, entry is a boxed copy. It is therefore fully
                // filled before SetValue copies it into the array, and changing it afterwards
                // would not reach the array.
                array.SetValue(entry, i);
            }
            return array;
        }

        static GameObject FakeWarp()
        {
            var go = Build.Prefab("fakeWarpPrefab");
            // Keeps the real player's child order, sprite at 0 and shadow at 1. Unlike the player,
            // the shadow starts active, neither Animator gets a controller, and WarpShadow sits on
            // the root.
            var sprite = Build.Object("Sprite", go.transform);
            sprite.AddComponent<SpriteRenderer>().sprite = NamedSprite("PlayerSprite");
            sprite.AddComponent<Animator>();
            var shadow = Build.Object("Shadow", go.transform);
            shadow.AddComponent<SpriteRenderer>().sprite = NamedSprite("PlayerShadow");
            shadow.AddComponent<Animator>();
            go.AddComponent<WarpShadow>();
            return go;
        }

        static GameObject ParallaxElement()
        {
            // An Image plus a ParallaxEntity, built with Build.Prefab's second argument set to
            // true, like the other UI prefabs here (popups, popup canvas, highscore row).
            var go = Build.Prefab("ParallaxEntity", true);
            go.AddComponent<Image>();
            go.AddComponent<ParallaxEntity>();
            return go;
        }

        // ---------------------------------------------------------------- popups

        static void Popups()
        {
            // The panel types are found by full name in the assembly that holds Popup.
            // Assembly.GetType returns null for a name it lacks, and AddComponent in PopupPrefab
            // would then get a null type.
            Type panelType = typeof(Popup).Assembly.GetType("nl.SOLLETIX.FlippedOut.UI.Popups.Objects.PopupPanel");
            Type yesNoType = typeof(Popup).Assembly.GetType("nl.SOLLETIX.FlippedOut.UI.Popups.Objects.PopupPanelYesNo");
            // The Error and Info popups share the single-button PopupPanel; only YesNo gets the
            // second button.
            Resources.Register("UI/ErrorPopup", PopupPrefab("ErrorPopup", panelType, false));
            Resources.Register("UI/InfoPopup", PopupPrefab("InfoPopup", panelType, false));
            Resources.Register("UI/YesNoPopup", PopupPrefab("YesNoPopup", yesNoType, true));
            var canvas = Build.Prefab("PopupCanvas", true);
            canvas.AddComponent<Canvas>();
            Resources.Register("UI/PopupCanvas", canvas);
        }

        static GameObject PopupPrefab(string name, Type panelType, bool yesNo)
        {
            var go = Build.Prefab(name, true);
            go.AddComponent<Image>().sprite = Build.BlankSprite();
            var panel = go.AddComponent(panelType);
            Build.Set(panel, "txtTitle", Build.Text("txt_Title", go.transform));
            Build.Set(panel, "txtPopup", Build.Text("txt_Popup", go.transform));
            var button = Build.Button("btn_Ok", go.transform);
            Build.Set(panel, "btn", button);
            // GetComponentInChildren searches the button and its children, so this relies on the
            // Text that Build.Button gives the button.
            Build.Set(panel, "txtButton", button.GetComponentInChildren<Text>());
            if (yesNo)
            {
                var no = Build.Button("btn_No", go.transform);
                Build.Set(panel, "btnNo", no);
                Build.Set(panel, "txtButtonNo", no.GetComponentInChildren<Text>());
            }
            return go;
        }

        // ---------------------------------------------------------------- game prefabs

        static GameObject SoundObject(string tag)
        {
            var go = Build.Prefab("Sound_" + tag);
            var source = go.AddComponent<AudioSource>();
            // 4410 samples at 44100 Hz on one channel make a 0.1 s clip.
            source.clip = AudioClip.Create(tag, 4410, 1, 44100, false);
            source.playOnAwake = false;
            // Only Moving and Wind loop; every other sound ends after its clip.
            source.loop = tag == "Moving" || tag == "Wind";
            return go;
        }

        static HighscoreElement HighscoreRow()
        {
            var go = Build.Prefab("HighscoreElement", true);
            var row = go.AddComponent<HighscoreElement>();
            Build.Set(row, "txt_Rank", Build.Text("txt_Rank", go.transform));
            Build.Set(row, "txt_Name", Build.Text("txt_Name", go.transform));
            Build.Set(row, "txt_Time", Build.Text("txt_Time", go.transform));
            // Returns the component rather than its GameObject, since HighscoreElementPrefab is
            // typed as HighscoreElement.
            return row;
        }

        // ---------------------------------------------------------------- scene objects

        /// <summary>The LevelLoader object (with its FileManager) as the game scenes have it; background may be null (then found).</summary>
        public static LevelLoader CreateLevelLoader(ParallaxManager background = null)
        {
            var loader = Build.Object<LevelLoader>("LevelLoader");
            // These arrays come from Blocks() and Sprites(), so Common must have run first; before
            // that they are null.
            Build.Set(loader, "pf_LoadableObjects", LoadableObjects);
            Build.Set(loader, "m_Decoration", Decorations);
            Build.Set(loader, "spr_BackgroundObjects", BackgroundObjectSprites);
            Build.Set(loader, "background", background);
            return loader;
        }

        /// <summary>The parallax background: a camera-space canvas whose layer 0 is the background and layer 1 the midground.</summary>
        public static ParallaxManager CreateParallax(Camera camera, Transform focalPoint = null)
        {
            var go = Build.Object("ParallaxBackground", null, true);
            var canvas = go.AddComponent<Canvas>();
            // ScreenSpaceCamera draws the canvas in front of the given camera. With a null camera,
            // Unity renders it as if it were ScreenSpaceOverlay.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;
            var parallax = go.AddComponent<ParallaxManager>();
            Build.Set(parallax, "elementPrefab", ParallaxElementPrefab);
            Build.Set(parallax, "focalPoint", focalPoint);
            // Two entries in order, background then midground. Both pass null and white, and they
            // differ only in their two numbers: 1 and 0.1, then 0.5 and 0.3.
            Build.Set(parallax, "layerData", new[]
            {
                new ParallaxManager.ParallaxLayer(null, 1f, 0.1f, Color.white),
                new ParallaxManager.ParallaxLayer(null, 0.5f, 0.3f, Color.white),
            });
            return parallax;
        }

        /// <summary>The game's AudioManager with its ObjectPooler: one pool per sound tag, pooled under it.</summary>
        public static AudioManager CreateAudioManager()
        {
            var go = Build.Object("AudioManager");
            var manager = go.AddComponent<AudioManager>();
            var pools = new List<ObjectPooler.Pool>();
            foreach (string tag in SoundTags)
                pools.Add(new ObjectPooler.Pool { tag = tag, prefab = SoundPrefabs[tag], size = tag == "Footstep" ? 3 : 2 });
            Build.Set(go.AddComponent<ObjectPooler>(), "pools", pools);
            return manager;
        }

        /// <summary>The SceneLoader that Home brings and that stays for the whole run (it keeps the first one).</summary>
        public static SceneLoader CreateSceneLoader()
        {
            return Build.Object<SceneLoader>("SceneLoader");
        }
    }
}
