/*
 * Persists across scenes as a singleton holding the current level's data, type and built grid.
 * Setting LevelType pushes matching options to GameController and LevelGenerator, and for campaign
 * IDs below 9 it loads tutorial level data asynchronously into Level. On Awake, a coroutine waits
 * for an object named PCGTest and for Level to be set, then builds the grid only in the PCG_Test
 * scene. GenerateGrid sets the background, loads the grid under this object, then prepares
 * waypoints, modifier cell groups, tiling and triggers in that order.
 */
using System;
using System.Collections;
using nl.SOLLETIX.Utils.Behaviours;
using nl.SOLLETIX.FlippedOut.General;
using nl.SOLLETIX.FlippedOut.Game;
using nl.SOLLETIX.FlippedOut.LevelEditing;
using nl.SOLLETIX.FlippedOut.LevelObjects;
using nl.SOLLETIX.FlippedOut.UI;
using nl.SOLLETIX.FlippedOut.UI.Popups.Controller;
using nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers;

namespace nl.SOLLETIX.FlippedOut.Scenes {
    public class LevelHolder : SingletonBehaviour<LevelHolder> {
        public enum LEVEL_TYPE { RANDOM, CAMPAIGN, CUSTOM, COMMUNITY, TEST }
        private LEVEL_TYPE levelType = LEVEL_TYPE.RANDOM;
        public int levelID;


        public LevelData Level { set; get; }
        public Grid LevelGrid { get; private set; }

        public LEVEL_TYPE LevelType {
            get { return levelType; }
            // Assigning a type reconfigures immediately and reads levelID, so levelID must be set
            // before LevelType for campaign levels.
            set {
                levelType = value;
                UpdateConfiguration();
            }
        }

        protected override void Awake() {
            base.Awake();
            DontDestroyOnLoad( this.gameObject );
            StartCoroutine( EGenerate() );
        }

        void UpdateConfiguration() {
            // Only RANDOM and CAMPAIGN change settings; CUSTOM, COMMUNITY and TEST leave
            // everything as it was.
            switch (LevelType) {
                case LEVEL_TYPE.RANDOM:
                    GameController.SetLevelOptions( -1, false, true );
                    LevelGenerator.useSeed = false;
                    LevelGenerator.SetDifficulty( 10 );
                    break;
                case LEVEL_TYPE.CAMPAIGN:
                    GameController.SetLevelOptions( levelID, true, false );
                    LevelGenerator.seed = levelID;
                    // IDs 0 to 8 load through LoadTutorialLevel; higher IDs are generated with
                    // levelID as the seed at the current level's difficulty.
                    if (levelID < 9) {
                        LevelLoader.Instance.LoadTutorialLevel( levelID, ( response ) => {
                            // On failure Level is left unchanged, so EGenerate keeps waiting if it
                            // was still null.
                            if( response.HasSucceeded && response.HasData ) {
                                Level = response.Data;
                            }
                        } );
                    }
                    else {
                        LevelGenerator.useSeed = true;
                        LevelGenerator.SetDifficulty( GameController.CurrentLevel );
                    }

                    break;
            }
        }

        IEnumerator EGenerate() {
            //Wait for test scene to load
            yield return new UnityEngine.WaitUntil( () => UnityEngine.GameObject.Find( "PCGTest" ) );

            // The coroutine idles until something assigns Level, because the grid cannot be built
            // without level data.
            if( Level == null )
                yield return new UnityEngine.WaitUntil( () => Level != null );

            //Check for test scene otherwise use level editor placed level
            if( UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PCG_Test" )
                GenerateGrid();
        }

        public void GenerateGrid() {
            // Any exception in the background or grid load is logged with the level's name, ID and
            // creator. It then shows a popup returning to Home, and the remaining setup is
            // skipped.
            try {
                RandomBackground randBackground = FindObjectOfType<RandomBackground>();
                if( randBackground ) {
                    randBackground.SetBackground( Level.Background );
                }

                LevelGrid = Grid.LoadGrid( Level, "Grid_Game", true );
                LevelGrid.transform.parent = this.transform;
            }
            catch( Exception e ) {
                UnityEngine.Debug.LogError( "Level: " + Level.LevelName +
                                                                        " (ID: " + Level.ID +
                                                                        ") by " + Level.CreatorName +
                                                                        " failed to load. " +
                                                                        "Exception (" + e.GetType().Name + "): " + e.Message );
                Popup.ShowErrorPopup( "Error Loading Level", "Something went wrong. A log has been dispatched, and the issue will be investigated.", "Return to Main Menu", () => {
                    SceneLoader.Instance.LoadSceneAfterWait( "Home", 0.25f );
                } );
                return;
            }
            foreach (Waypoint wp in LevelGrid.GetComponentsInChildren<Waypoint>()) {
                wp.GetComponent<UnityEngine.SpriteRenderer>().enabled = true;
            }

            // Only master modifiers get a CellGroup, and these groups are created before
            // FinalizeCellGroupUpdates runs.
            foreach (Modifier mod in LevelGrid.GetComponentsInChildren<Modifier>()) {
                if (mod.IsMaster)
                    mod.gameObject.AddComponent<nl.SOLLETIX.FlippedOut.LevelObjects.CellGroup>().Setup( LevelGrid, mod.transform.position, mod );
            }

            Tiling.FinalizeCellGroupUpdates(LevelGrid);

            foreach (Trigger trig in LevelGrid.GetComponentsInChildren<Trigger>()) {
                trig.SetKey();
            }

            PCGBackground pcgBackground = FindObjectOfType<PCGBackground>();
            if (pcgBackground != null)
                pcgBackground.ActionDestroy();

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PCG_Test")
                nl.SOLLETIX.FlippedOut.UI.LoadingLevelUI.Instance.Transition();
        }


        public void ClearGrid() {
            LevelGrid = null;
            // Destroys every child, including the grid parented here by GenerateGrid.
            for( int i = transform.childCount - 1; i >= 0; --i ) {
                Destroy( transform.GetChild( i ).gameObject );
            }
        }
    }
}
