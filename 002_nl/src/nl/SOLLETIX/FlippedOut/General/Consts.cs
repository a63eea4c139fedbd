/*
 * Gathers shared literal values into one class: level-generation numbers, stored-key texts, object
 * names, tags, grid and scene names, path fragments, tile names, messages, analytics labels,
 * editor tab names and store addresses. Every member except GetSessionKey is const, so each use
 * takes the value at compile time and an edit here reaches all code compiled against it.
 * GetSessionKey builds a per-level key from KEY_SESSION_COUNT. Values are matched as exact text,
 * so an edit must keep matching whatever the text is compared with.
 */
namespace nl.SOLLETIX.FlippedOut.General
{
    // Consts is used to encapsulate strings that are constantly used
    // When using, begin by checking if the Const isn't already present to prevent duplicates
    // Pay Attention! Consts is within a namespace, make sure to use 'using nl.SOLLETIX.FlippedOut.General;' wherever you need access to the Consts class
    // Add 'Consts.' before calling a const from this class (e.g. Consts.NAME_BACKGROUND)
    public class Consts
    {
        // Level generation
        public const int MAX_LEVEL_COUNT = 30;
        /// <summary>
        /// NOT_COSMETIC, EMPTY, NULL and NO_TRIGGER are distinct integers, and NO_TRIGGER is the
        /// only negative one, so a value can be tested against each without overlap.
        /// </summary>
        public const int NOT_COSMETIC = 0;
        public const int EMPTY = 99998;
        /// <summary>
        /// NULL is an ordinary int constant, unrelated to the C# null keyword, so comparing with it
        /// is a plain numeric test against 99999.
        /// </summary>
        public const int NULL = 99999;
        public const int NO_TRIGGER = -99999;

        // Data Consts
        public const string DATA_COMPLETION_RATE = "CompletionRate";
        /// <summary>
        /// The text of these DATA_ values is what gets matched, not the constant name:
        /// DATA_NUMBER_OF_PLAYES holds PlayCount.
        /// </summary>
        public const string DATA_LIKES = "Likes";
        public const string DATA_NUMBER_OF_PLAYES = "PlayCount";

        // Animations
        public const string INT_ANIMSTATE = "AnimState";

        // Defaults
        public const string DEFAULT_LEVEL_NAME = "Default";
        public const string DEFAULT_CREATOR_NAME = "Creator unknown";
        public const string DEFAULT_NA = "N/A";

        //PlayerPrefs Keys
        public static string GetSessionKey(int levelID)
        {
            // KEY_SESSION_COUNT is declared further down, and C# lets a const be used before its
            // declaration, so the order is free. The int is appended as text after the trailing
            // underscore: level 7 gives SESSION_COUNT_7 and level 12 gives SESSION_COUNT_12, so
            // each level gets its own key.
            return KEY_SESSION_COUNT + levelID;
        }

        /// <summary>
        /// Lookups by key use the exact string, so changing any of these texts leaves values
        /// already saved under the old text unreachable.
        /// </summary>
        public const string KEY_FLIP_BUTTON_X = "FlipButtonPosX";
        public const string KEY_LEVEL_PROGRESS = "KEY_LEVEL";
        public const string KEY_NUMBER_OF_START = "NbStarts";
        /// <summary>
        /// This is a prefix only; GetSessionKey appends the level ID to it.
        /// </summary>
        public const string KEY_SESSION_COUNT = "SESSION_COUNT_";
        public const string KEY_EDITOR_GRID = "editor_grid";
        /// <summary>
        /// Unity appends (Clone) to the name of an object created with Instantiate; this is that
        /// suffix, the exact text by which a copy's name differs from its source's.
        /// </summary>
        public const string KEY_CLONE = "(Clone)";

        // Object Name Consts
        public const string NAME_BACKGROUND = "Background";
        /// <summary>
        /// Enemy and Finish appear both as object names and as tags below; Unity keeps names and
        /// tags apart, so the same text serves both without clash.
        /// </summary>
        public const string NAME_BASIC_ENEMY = "Enemy";
        public const string NAME_CHASER = "Chasing Enemy";
        public const string NAME_CHECKPOINT = "Checkpoint";
        public const string NAME_COLLECTABLE = "Collectable";
        public const string NAME_COSMETIC = "Cosmetic";
        public const string NAME_EMPTY = "Empty";
        public const string NAME_FAKE_BLOCK = "fakeBlock";
        public const string NAME_FAKE_DECORATION = "fakeDecoration";
        public const string NAME_FINISH = "Finish";
        public const string NAME_LEVEL_HOLDER = "LevelHolder";
        public const string NAME_ONEWAY_BLOCK = "OneWayBlock";
        public const string NAME_NOGO_BLOCK = "NoGoBlock";
        public const string NAME_NOGO_BLOCK_DECORATION = "NoGoBlockDecoration";
        public const string NAME_PLAY_TESTSTART = "PlayTestStart";
        public const string NAME_PLAYER_MOVEMENT = "PlayerMovement";
        public const string NAME_SOLID = "Solid";
        public const string NAME_SOLID_DECORATION = "SolidDecorationOld";
        public const string NAME_TRIGGER = "Trigger";
        public const string NAME_TRIGGERBLOCK = "TriggerBlock";
        public const string NAME_WAYPOINT = "Waypoint";
        public const string NAME_TREE = "NewTree";
        public const string NAME_MUSHROOM = "MushroomTrampoline_1";

        // Tag Consts
        public const string TAG_CHASER = "Chaser";
        /// <summary>
        /// Tag texts must be defined in the project's tag list; Unity reports an error when an
        /// undefined tag is assigned or compared.
        /// </summary>
        public const string TAG_ENEMY = "Enemy";
        public const string TAG_FINISH = "Finish";
        public const string TAG_MOVING_OBJ = "PhysicsMover";
        public const string TAG_PLAYER = "Player";
        public const string TAG_PLAY_TESTSTART = "PlayTestStart";
        public const string TAG_TERRAIN = "Terrain";
        /// <summary>
        /// TAG_TEMPORARY holds the text Empty, the same text as NAME_EMPTY, so a tag test and a
        /// name test for it look alike in code.
        /// </summary>
        public const string TAG_TEMPORARY = "Empty";
        public const string TAG_TRIGGER = "Trigger";
        public const string TAG_WAYPOINT = "Waypoint";
        /// <summary>
        /// The text PassThroughBottom, not the constant name, is what a tag comparison uses.
        /// </summary>
        public const string TAG_ONEWAYDIRECTION = "PassThroughBottom";

        // Grid Consts
        public const string GRID_GAME = "Grid_Game";
        public const string GRID_EDITOR = "Grid_Editor";

        // Paths
        public const string PATH_LEVELS = "/Levels/";
        /// <summary>
        /// PATH_LEVELS starts and ends with a slash while these three only end with one, so joining
        /// needs no added separator: base + /Levels/ + name gives base/Levels/name, and Blocks/ +
        /// name gives Blocks/name.
        /// </summary>
        public const string PATH_TUTORIAL_LEVELS = "TutorialLevels/";
        public const string PATH_TILES = "Blocks/";
        public const string PATH_RLN = "UI/Texts/";

        // Block names
        public const string TILE_SOLID = "0 Block_Solid";
        /// <summary>
        /// Tile names carry a leading number and a space as part of the text; the full string,
        /// number included, is what any comparison sees.
        /// </summary>
        public const string TILE_PLAYERSTART = "1 Entity_Player";
        public const string TILE_GOAL = "2 Entity_Goal";
        public const string TILE_HAZARD = "3 Block_Hazard";
        public const string TILE_GATE = "4 Entity_Gate";
        public const string TILE_COIN = "5 Entity_Coin";
        public const string TILE_NOGO = "6 Block_NoGo";
        public const string TILE_PAYTEST = "7 Entity_PlaytestSpawn";
        public const string TILE_WAYPOINT = "8 Modifier_Waypoint";
        public const string TILE_ONEWAY = "9 Block_Oneway";
        public const string TILE_BUSH = "10 Cosmetic_Bush";
        public const string TILE_CHECKPOINT = "11 Checkpoint";
        /// <summary>
        /// TILE_CHECKPOINT and TILE_GATEMOD both start with 11, yet their full texts differ, so
        /// exact-text matching still tells them apart.
        /// </summary>
        public const string TILE_GATEMOD = "11 Modifier_Gate";
        public const string TILE_TREE = "13 Cosmetic_Tree";
        public const string TILE_MUSHROOM = "14 Cosmetic_Mushroom";
        public const string TILE_STONE = "15 Cosmetic_Stone";
        public const string TILE_STUMP = "16 Cosmetic_Stump";
        public const string TILE_ENEMY_CHASER = "17 Entity_Chaser";

        // Scene names
        public const string SCENE_EDITOR = "Level_Editor";
        /// <summary>
        /// Loading a scene by name needs this text to equal the scene's name in the build settings.
        /// </summary>
        public const string SCENE_HOME = "Home";
        public const string SCENE_LEVEL = "Main_Scene";
        public const string SCENE_PCG = "PCG_Test";

        // Shaders
        public const string SHADER_ICOLORED = "Hidden/Internal-Colored";

        // Level Time Text
        public const string TEXT_TIME_CURRENT = "current time:\n";
        /// <summary>
        /// The current-time label ends in a line break, so a time written after it lands on the
        /// next line; the completion label has none, so text appended to it follows on the same
        /// line.
        /// </summary>
        public const string TEXT_TIME_FINAL = "completion time:";

        // API Messages
        public const string TEXT_USER_REGISTERED = "This user already exists";
        /// <summary>
        /// These are complete sentences with no format placeholders, so nothing needs to be filled
        /// in before use.
        /// </summary>
        public const string TEXT_NO_CONNECTION = "No internet: check your connection";
        public const string TEXT_UNKNOWN_ERROR = "Something went wrong: please try again later";
        public const string TEXT_INVALID_DETAILS = "Incorrect credentials";

        //Seperator
        public const string TEXT_SEPERATOR = "_";

        //Protected Player Prefs
        public const string PPK_LEVEL_ID = "PPK_LEVEL_ID";

        // Segment Analytics Consts
        // Scenes
        public const string SEGMENT_MENU = "Menu";

        /// <summary>
        /// Screen labels are readable text with spaces and capitals, unlike the EVENT_ names
        /// further down, which are upper-case words joined by underscores.
        /// </summary>
        public const string SEGMENT_PLAY = "Play";
        public const string SEGMENT_CREATE = "Create Level";
        public const string SEGMENT_COMMUNITY_BOARD = "Community Board";
        public const string SEGMENT_COMMUNITY_OVERVIEW = "Community Overview";
        public const string SEGMENT_COMMUNITY_PLAY = "Community Play";
        public const string SEGMENT_LOGIN = "Login";
        public const string SEGMENT_RANDOM = "Random Play";

        public const string SEGMENT_PREDETERMINED = "Predetermined Play";
        public const string SEGMENT_SETTINGS = "Settings";
        public const string SEGMENT_EDITOR_PLAY = "Editor Play";
        public const string SEGMENT_EDITOR_EDIT = "Editor Edit";
        public const string SEGMENT_DELETE = "Delete Level";

        // Popup screens
        public const string SEGMENT_PAUSE = "Pause";

        public const string SEGMENT_GAMEPLAY = "Game Play";
        public const string SEGMENT_LEVELEND_COMMUNITY = "Community Level End Screen";
        public const string SEGMENT_LEVELEND_PROGRESSION = "Progression Level End Screen";
        public const string SEGMENT_LEVELEND_RANDOM = "Random Level End Screen";
        public const string SEGMENT_LEVELEND_EDITOR_EDIT = "Editor edit Level End Screen";
        public const string SEGMENT_LEVELEND_EDITOR_PLAY = "Editor play Level End Screen";
        public const string SEGMENT_UPLOAD_CONFIRMATION_PLAY = "Upload Confirmation Play";
        public const string SEGMENT_UPLOAD_CONFIRMED_PLAY = "Upload Confirmed Play";
        public const string SEGMENT_UPLOAD_CONFIRMATION_EDIT = "Upload Confirmation Edit";
        public const string SEGMENT_UPLOAD_CONFIRMED_EDIT = "Upload Confirmed Edit";
        public const string SEGMENT_EDITOR_BACKGROUND_OPTIONS = "Editor Background Options";
        public const string SEGMENT_EDITOR_LEVEL_OPTIONS = "Editor Level Options";
        public const string SEGMENT_EDITOR_RENAME = "Editor Rename";
        public const string SEGMENT_EDITOR_RENAME_PLAY = "Editor Rename Play";
        public const string SEGMENT_FEEDBACK = "Feedback";
        public const string SEGMENT_UPLOAD_FAILED_PLAY = "Upload Failed Play";
        public const string SEGMENT_UPLOAD_FAILED_EDIT = "Upload Failed Edit";
        public const string SEGMENT_HEADER_ERROR = "Header Retrieval Error";

        //Event Analytics Consts
        public const string EVENT_USER_CREATE_LEVEL = "USER_CREATE_LEVEL";

        /// <summary>
        /// The event text is the identifier, so two events match only when their texts are
        /// identical, spelling included.
        /// </summary>
        public const string EVENT_LEVEL_EDITOR_SESSION_CONCLUDED = "LEVEL_EDITOR_SESSION_CONCLUDED";
        public const string EVENT_USER_BACKGROUND_CHANGE = "USER_BACKGROUND_CHANGE";
        public const string EVENT_USER_LEVEL_OPTIONS_APPLY = "USER_LEVEL_OPTIONS_APPLY";
        public const string EVENT_USER_LEVEL_PUBLISHED = "USER_LEVEL_PUBLISHED";
        public const string EVENT_USER_OBJECT_PLACED = "USER_LEVEL_OBJECCT_PLACED";
        public const string EVENT_USER_LEVEL_DELETE = "USER_LEVEL_DELETE";
        public const string EVENT_USER_LEVEL_PLAY = "USER_LEVEL_PLAY";
        public const string EVENT_USER_LEVEL_COMPLETED = "USER_LEVEL_COMPLETED";
        public const string EVENT_USER_RATED_LEVEL = "USER_RATED_LEVEL";
        public const string EVENT_USER_LOGOUT = "USER_LOGOUT";
        public const string EVENT_USER_LOGIN = "USER_LOGIN";
        public const string EVENT_USER_REGISTER = "USER_REGISTER";
        public const string EVENT_USER_INPUTFIELDS_EMPTY = "USER_INPUTFIELDS_EMPTY";
        public const string EVENT_USER_INPUTFIELD_USERNAME_EMPTY = "USER_INPUTFIELD_USERNAME_EMPTY";
        public const string EVENT_USER_INPUTFIELD_PASSWORD_EMPTY = "USER_INPUTFIELD_PASSWORD_EMPTY";
        public const string EVENT_USER_INPUTFIELD_USERNAME_TOO_SHORT = "USER_INPUTFIELD_USERNAME_TOO_SHORT";
        public const string EVENT_USER_INPUTFIELD_PASSWORD_TOO_SHORT = "USER_INPUTFIELD_PASSWORD_TOO_SHORT";
        public const string EVENT_USER_INPUTFIELD_INVALID_CREDENTIALS = "USER_INPUTFIELD_INVALID_CREDENTIALS";
        public const string EVENT_USER_INPUTFIELD_NAME_TAKEN = "USER_INPUTFIELD_NAME_TAKEN";
        public const string EVENT_FEEDBACK_POP_UP_CLOSED = "FEEDBACK_POP_UP_CLOSED";

        //Parameter Analytics Consts
        public const string PARAMETER_PREVIOUS_NAME = "Previous_Name";

        /// <summary>
        /// Parameter names use capitalised words joined by underscores, a third style beside the
        /// screen and event names.
        /// </summary>
        public const string PARAMETER_LEVEL_TYPE = "Level_Type";
        public const string PARAMETER_NEW_NAME = "New_Name";
        public const string PARAMETER_TAB_NAME = "Tab_Name";
        public const string PARAMETER_CAMPAIGN_LEVEL_INDEX = "Campaign_Level_Index";
        public const string PARAMETER_RATING = "Rating";
        public const string PARAMETER_OBJECTS_ADDED = "Objects_Added";
        public const string PARAMETER_OBJECTS_REMOVED = "Objects_Removed";
        public const string PARAMETER_PLAY_TEST_COUNT = "Play_Test_Count";
        public const string PARAMETER_SESSION_COUNT = "Session_Count";
        public const string PARAMETER_SESSION_DURATION = "Duration";
        public const string PARAMETER_BACKGROUND_CHANGED = "Background_Changed";
        public const string PARAMETER_NAME_CHANGED = "Name_Changed";
        public const string PARAMETER_LEVEL_OPTIONS_APPLIED = "Level_Options_Applied";
        public const string PARAMETER_FEEDBACK_CHOICE = "Feedback_Choice";

        // Level Editor Tabs
        public const string TAB_NAME_LEVEL = "LEVEL";

        public const string TAB_NAME_LAYOUT = "LAYOUT";
        public const string TAB_NAME_CHALLENGE = "CHALLENGE";
        public const string TAB_NAME_MODIFY = "MODIFY";
        public const string TAB_NAME_DECORATE = "DECORATE";

        // Store Links

        public const string URL_IOS_APP = "https://itunes.apple.com/us/app/flip-puzzle/idAPP_STORE_ID?ls=1&mt=8";
        /// <summary>
        /// Store page addresses for the iOS and Android builds, each a complete https address.
        /// </summary>
        public const string URL_ANDROID_APP = "https://play.google.com/store/apps/details?id=PLAY_STORE_APP_ID";
    }
}
