using UnityEngine;

namespace nl.SOLLETIX.FlippedOut.Scenes {
    public class AutoFade : MonoBehaviour {
        // Singleton support
        private static AutoFade _mInstance = null;

        /// <summary>
        /// Created on first use when none exists in the scene.
        /// </summary>
        private static AutoFade Instance {
            get {
                if (_mInstance == null) {
                    _mInstance = new GameObject( "AutoFade" ).AddComponent<AutoFade>();
                }
                return _mInstance;
            }
        }

        // Public locking mechanism
        private bool _mFading = false;

        public static bool Fading {
            get {
                return Instance._mFading;
            }
        }

        private void Awake() {
            //Make sure this component will not be destroyed in between scene changes
            DontDestroyOnLoad( this );
            _mInstance = this;
            _mMaterial = new Material( Resources.Load<Shader>( "Shaders/fading" ) );
        }

        private Material _mMaterial = null;

        private string _mLevelName = string.Empty;

        private void DrawQuad( Color aColor, float aAlpha ) {
            aColor.a = aAlpha;
            _mMaterial.SetPass( 0 );
            GL.PushMatrix();
            GL.LoadOrtho();
            GL.Begin( GL.QUADS );
            GL.Color( aColor );
            GL.Vertex3( 0f, 0f, -1f );
            GL.Vertex3( 0f, 1f, -1f );
            GL.Vertex3( 1f, 1f, -1f );
            GL.Vertex3( 1f, 0f, -1f );
            GL.End();
            GL.PopMatrix();
        }

        /// <summary>
        /// The lock makes concurrent requests run one after another instead of drawing on top of
        /// each other.
        /// </summary>
        private System.Collections.IEnumerator Fade( float aFadeOutTime, float aFadeInTime, Color aColor, System.Action action = null ) {
            // The level name is read before waiting, so a later request cannot change it.
            string levelName = _mLevelName;

            // Wait for other fades to complete
            yield return new WaitUntil( () => { return !Fading; } );

            // Set the locking variable from false to true
            _mFading = true;

            // Fade in lineary based on the fadeOutTime
            float t = 0f;
            while( t < 1f ) {
                // The quad is drawn after rendering, once per frame while the coroutine runs.
                yield return new WaitForEndOfFrame();
                t = Mathf.Clamp01( t + Time.deltaTime / aFadeOutTime );
                DrawQuad( aColor, t );
            }

            // Load Level if a level is specified
            if( levelName != string.Empty ) {
                UnityEngine.SceneManagement.SceneManager.LoadScene( levelName );
            }

            // Hold the current state for 2 frames
            for( int i = 0; i < 2; i++ ) {
                yield return new WaitForEndOfFrame();
                DrawQuad( aColor, t );
            }

            if( action != null ){
                action();

                // Hold the current state for 2 frames
                for( int i = 0; i < 2; i++ ) {
                    yield return new WaitForEndOfFrame();
                    DrawQuad( aColor, t );
                }
            }

            // Fade out lineary based on the fadeInTime
            while( t > 0f ) {
                yield return new WaitForEndOfFrame();
                t = Mathf.Clamp01( t - Time.deltaTime / aFadeInTime );
                DrawQuad( aColor, t );
            }

            // Release the locking variable
            _mFading = false;
        }


        // Main function to call in order to fade out and back in and optionally load a level in between
        public static void LoadScene( string aLevelName, float aFadeOutTime, float aFadeInTime, Color aColor ) {
            // Each fade takes the level name as it is when the fade is requested;
            // FadeDuringProcess clears it so that fade loads no scene.
            Instance._mLevelName = aLevelName;
            Instance.StartCoroutine( Instance.Fade( aFadeOutTime, aFadeInTime, aColor ) );
        }

        internal static void FadeDuringProcess( float aFadeOutTime, float aFadeInTime, Color aColor, System.Action action ) {
            Instance._mLevelName = string.Empty;
            Instance.StartCoroutine( Instance.Fade( aFadeOutTime, aFadeInTime, aColor, action) );
        }
    }
}
