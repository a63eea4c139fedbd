/*
 * Only in the main scene or the level editor, this starts a looping wind sound once a fall gets
 * fast enough. It tracks the vertical speed while falling. On touching ground it shakes the camera
 * in proportion to that speed, silences the wind and plays a double footstep. The canLand flag
 * links the start of a fall to its landing, so each happens once per fall.
 */
using EZCameraShake;
using nl.SOLLETIX.Utils.Behaviours;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Land : AbstractPlatformerEntity
{
    [SerializeField] private float landSoundVelocityTrigger = 5;
    [SerializeField] private float windSoundVelocityRatio   = 0.1f;
    [SerializeField] private float screenShakeMagnitudeMultiplier = 0.25f;
    [SerializeField] private float screenShakeRoughnessMultiplier = 0.25f;
    [SerializeField] private float screenShakeFadeInTime        = 0.1f;
    [SerializeField] private float screenShakeFadeOutTime       = 1f;
    [SerializeField] private float seconedFootstepDelay         = 0.1f;
    [SerializeField] private float windLerpSpeed                = 1f;

    private bool canLand;
    private GameObject windSound;
    private AudioSource windSoundSource;
    private float windVolume;
    private float playerFallingVelocityMagnitude;

    private void FixedUpdate()
    {
        // Only play these sounds in the main scene and the level editor!
        if (SceneManager.GetActiveScene().name != "Main_Scene" && SceneManager.GetActiveScene().name != "Level_Editor" ) { return; }

        // The two clauses together mean |Velocity.y| > landSoundVelocityTrigger. For example, with
        // a trigger of 5, y = -6 qualifies and y = -4 does not.
        if ((IsFalling && !canLand && Velocity.y > landSoundVelocityTrigger) || (IsFalling && !canLand && Velocity.y < -landSoundVelocityTrigger))
        {
            windSound = SingletonBehaviour<AudioManager>.Instance.PlayOneShotWind();
            windSoundSource = windSound.GetComponent<AudioSource>();
            canLand = true;
        }

        if (IsFalling)
        {
            // This keeps the signed y-velocity of the last falling step. It becomes the base of
            // the shake strength on landing.
            playerFallingVelocityMagnitude = Velocity.y;
        }

        if (IsGrounded && canLand)
        {
            if (CameraShaker.Instance != null)
                CameraShaker.Instance.ShakeOnce(playerFallingVelocityMagnitude * screenShakeMagnitudeMultiplier, playerFallingVelocityMagnitude * screenShakeRoughnessMultiplier, screenShakeFadeInTime, screenShakeFadeOutTime);
            playerFallingVelocityMagnitude = 0;
            // The wind object is only deactivated, not cleared, so the volume block below still
            // runs for it.
            windSound.SetActive(false);
            StartCoroutine(PlayLandSound());
            canLand = false;            
        }

        if (windSound != null)
        {
            if(Velocity.y > 0)
            {
                // The target volume is |Velocity.y| times the ratio. For example, y = -8 with a
                // ratio of 0.1 gives 0.8. At y = 0 neither branch runs, so the previous target
                // stays.
                windVolume = Velocity.y * windSoundVelocityRatio;
            }
            if (Velocity.y < 0)
            {
                windVolume = Velocity.y * -windSoundVelocityRatio;
            }

            if (windSoundSource.volume != windVolume)
            {
                // Each physics step closes windLerpSpeed·deltaTime of the remaining gap. With a
                // speed of 1 and a step of 0.02, it moves 2% of the way toward the target.
                windSoundSource.volume = Mathf.Lerp(windSoundSource.volume, windVolume, windLerpSpeed * Time.deltaTime);
            }
            
        }

        
    }

    /// <summary>
    /// Two footsteps, seconedFootstepDelay seconds apart, stand for both feet landing.
    /// </summary>
    private IEnumerator PlayLandSound()
    {
        SingletonBehaviour<AudioManager>.Instance.PlayOneShotFootstep();
        yield return new WaitForSeconds(seconedFootstepDelay);
        SingletonBehaviour<AudioManager>.Instance.PlayOneShotFootstep();
    }
}
