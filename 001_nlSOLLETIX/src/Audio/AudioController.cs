using System.Collections;
using UnityEngine;

namespace nl.SOLLETIX.Audio
{
    public class AudioController : MonoBehaviour
    {
        public bool IsMuted
        {
            get
            {
                var _muted = m_muted;

                //OR overall mute
                if (m_isBgm)
                    _muted |= Managers.AudioManager.IsBGMMuted();
                else
                    _muted |= Managers.AudioManager.IsSFXMuted();

                return _muted;
            }
        }

        public bool InTransition { get { return m_inTransition; } }

        public float TransitionVolume
        {
            get { return m_transitionVolume; }
            set
            {
                m_transitionVolume = value;
                // Needs an AudioSource on the same GameObject. Global volume changes reach it only
                // when this is set.
                GetComponent<AudioSource>().volume = Volume;
            }
        }
        public float Volume { get { return (m_isBgm ? Managers.AudioManager.GetBGMVolume() : Managers.AudioManager.GetSFXVolume()) * m_baseVolume * m_transitionVolume; } }

        [SerializeField]
        [Range(0, 1)]
        internal float m_baseVolume = 1;
        [SerializeField]
        internal bool m_isBgm;
        [SerializeField]
        internal bool m_muted;

        float m_transitionVolume = 1;
        bool m_inTransition;

        /// <summary>
        /// Shortcut for fading in to max volume
        /// </summary>
        /// <param name="a_duration"></param>
        public void FadeIn(float a_duration)
        {
            Fade(a_duration, 1);
        }

        /// <summary>
        /// Shortcut for fading out until muted.
        /// </summary>
        /// <param name="a_duration"></param>
        public void FadeOut(float a_duration)
        {
            Fade(a_duration, 0);
        }

        /// <summary>
        /// Fade the volume to the given targetVolume.
        /// </summary>
        /// <param name="a_duration">Duration of the full fade, negative value means instant fade</param>
        public void Fade(float a_duration, float a_targetVolume)
        {

            AbortFade();
            // Zero counts as instant too, which keeps the division in FadeRoutine off zero.
            if (a_duration <= 0)
            {
                TransitionVolume = a_targetVolume;
            }
            else
            {
                StartCoroutine(FadeRoutine(a_duration, a_targetVolume));
            }
        }

        /// <summary>
        /// Abort any ongoing fade.
        /// </summary>
        public void AbortFade(float a_volumePostAbort = -1)
        {
            // Stops every coroutine on this component, so an earlier fade cannot keep overwriting
            // the new target.
            StopAllCoroutines();
            m_inTransition = false;
            // The negative default keeps the current level.
            if (a_volumePostAbort >= 0)
                TransitionVolume = a_volumePostAbort;
        }

        /// <summary>
        /// Coroutine to transition over time volume level for fades
        /// </summary>
        IEnumerator FadeRoutine(float a_duration, float a_targetVolume)
        {
            m_inTransition = true;

            // Speed is the fraction of full range per second, so a full 0 to 1 swing takes
            // a_duration seconds. With 2 s the speed is 0.5/s, and 0.5 to 1 takes 1 s.
            var _fadeSpeed = 1 / a_duration;

            // Exact comparison ends the loop, because MoveTowards returns the target itself once
            // it is within one step.
            while (!TransitionVolume.Equals(a_targetVolume))
            {
                TransitionVolume = Mathf.MoveTowards(TransitionVolume, a_targetVolume, Time.deltaTime * (_fadeSpeed));
                yield return null;
            }

            m_inTransition = false;
        }
    }
}
