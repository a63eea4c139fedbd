using System.Collections;
using nl.SOLLETIX.Utils.Behaviours;
using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.Scenes {
    /// <summary>
    /// Loads the game's scenes with a fade through AutoFade. The first loader stays for the whole
    /// run, so it keeps count of the scenes loaded and its waits carry on across a load.
    /// </summary>
    public class SceneLoader : SingletonBehaviour<SceneLoader> {
        /// <summary>
        /// The scene in which LevelHolder builds the chosen level.
        /// </summary>
        private const string levelSceneName = "PCG_Test";

        [Tooltip( "Seconds to wait before the level scene loads, the length of the menu's exit animation" )]
        [SerializeField]
        private float levelLoadWait = 0.25f;

        [Tooltip( "Seconds the screen takes to fade out before a load" )]
        [SerializeField]
        private float fadeOutTime = 0.25f;

        [Tooltip( "Seconds the screen takes to fade back in after a load" )]
        [SerializeField]
        private float fadeInTime = 0.25f;

        [SerializeField]
        private Color fadeColor = Color.black;

        /// <summary>
        /// How many loads this loader has started: 0 while the first scene after launch is shown.
        /// </summary>
        public int LoadedScenesSinceStartUpCount { get; private set; }

        /// <summary>
        /// Only the first instance survives scene loads. A copy that comes with a later scene
        /// destroys its own GameObject.
        /// </summary>
        protected override void Awake() {
            if( Instance != null && Instance != this ) {
                Destroy( gameObject );
                return;
            }
            base.Awake();
            DontDestroyOnLoad( gameObject );
        }

        /// <summary>
        /// Fades out, loads the scene and fades back in.
        /// </summary>
        public void LoadScene( string sceneName ) {
            LoadedScenesSinceStartUpCount++;
            AutoFade.LoadScene( sceneName, fadeOutTime, fadeInTime, fadeColor );
        }

        /// <summary>
        /// Loads the scene after the given seconds of scaled time.
        /// </summary>
        public void LoadSceneAfterWait( string sceneName, float wait ) {
            StartCoroutine( ELoadSceneAfterWait( sceneName, wait ) );
        }

        /// <summary>
        /// Loads the level scene once the menu has animated out; the LevelHolder made beforehand
        /// builds the level there.
        /// </summary>
        public void LoadLevelAfterWait() {
            LoadSceneAfterWait( levelSceneName, levelLoadWait );
        }

        IEnumerator ELoadSceneAfterWait( string sceneName, float wait ) {
            yield return new WaitForSeconds( wait );
            LoadScene( sceneName );
        }
    }
}
