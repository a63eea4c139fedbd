// Stand-in for the EZ Camera Shake plug-in's CameraShaker (plain C#, no Unity): ShakeOnce shakes
// this object's localPosition (put it on the camera) with a fade-in / fade-out envelope and a
// smooth wobble, then settles back where it was. Movement made by other scripts meanwhile is kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        /// <summary>The last CameraShaker that woke up.</summary>
        public static CameraShaker Instance;

        /// <summary>How far one unit of magnitude moves the object, per axis (x and y only: the game is 2D).</summary>
        static readonly Vector3 s_positionInfluence = new Vector3(0.15f, 0.15f, 0f);

        sealed class Shake
        {
            public float Magnitude, Roughness, FadeIn, FadeOut, Elapsed, PhaseX, PhaseY;
            public bool Done { get { return Elapsed >= FadeIn + FadeOut; } }
            public float Envelope
            {
                get
                {
                    if (Elapsed < FadeIn) return Elapsed / FadeIn;
                    if (FadeOut <= 0f) return 0f;
                    return Mathf.Clamp01(1f - (Elapsed - FadeIn) / FadeOut);
                }
            }
            public Vector3 Offset
            {
                get
                {
                    // two sines per axis at unrelated rates: a smooth, irregular wobble in -1..1
                    float n = Elapsed * Roughness;
                    float x = 0.6f * Mathf.Sin(n * 2.1f + PhaseX) + 0.4f * Mathf.Sin(n * 4.7f + 1.3f * PhaseX);
                    float y = 0.6f * Mathf.Sin(n * 1.7f + PhaseY) + 0.4f * Mathf.Sin(n * 5.3f + 0.7f * PhaseY);
                    float k = Magnitude * Envelope;
                    return new Vector3(x * s_positionInfluence.x * k, y * s_positionInfluence.y * k, 0f);
                }
            }
        }

        readonly List<Shake> m_shakes = new List<Shake>();
        Vector3 m_offset;       // what this script has added to localPosition
        Vector3 m_written;      // the localPosition this script last set
        bool m_hasWritten;
        int m_count;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (ReferenceEquals(Instance, this)) Instance = null;
        }

        /// <summary>Shakes once: builds up over fadeInTime, then dies out over fadeOutTime.</summary>
        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            m_count++;
            m_shakes.Add(new Shake
            {
                Magnitude = magnitude,
                Roughness = Math.Abs(roughness),
                FadeIn = Math.Max(0f, fadeInTime),
                FadeOut = Math.Max(0f, fadeOutTime),
                PhaseX = m_count * 1.618f,
                PhaseY = m_count * 2.414f + 0.5f,
            });
        }

        void LateUpdate()
        {
            if (m_shakes.Count == 0 && !m_hasWritten) return;
            float dt = Time.deltaTime;
            Vector3 offset = Vector3.zero;
            foreach (var s in m_shakes)
            {
                s.Elapsed += dt;
                if (!s.Done) offset += s.Offset;
            }
            m_shakes.RemoveAll(s => s.Done);

            Vector3 current = transform.localPosition;
            // if nothing else moved the object since the last frame, take this script's own offset off
            Vector3 rest = m_hasWritten && current.Equals(m_written) ? current - m_offset : current;
            if (m_shakes.Count == 0)
            {
                transform.localPosition = rest;
                m_offset = Vector3.zero;
                m_hasWritten = false;
                return;
            }
            m_offset = offset;
            m_written = rest + offset;
            transform.localPosition = m_written;
            m_hasWritten = true;
        }
    }
}
