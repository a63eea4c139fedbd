// Stand-in for UnityEngine.AudioSource and AudioClip (plain C#, no Unity): playback state on a clock, real sample arrays; no sound.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        float[] m_data = new float[0];

        AudioClip() { }

        /// <summary>lengthSamples is per channel; the clip holds lengthSamples × channels interleaved floats, all 0.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels must be greater than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            // The stream flag is ignored, so the clip always holds all its samples in memory,
            // whereas Unity streams a clip created with stream true.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_data = new float[lengthSamples * channels] };
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>Reads data.Length floats from sample offsetSamples on, wrapping around to the start.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = m_data[(offsetSamples * channels + i) % m_data.Length];
            return true;
        }

        /// <summary>Writes data.Length floats from sample offsetSamples on, wrapping around to the start.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) m_data[(offsetSamples * channels + i) % m_data.Length] = data[i];
            return true;
        }

        public bool LoadAudioData() { return true; }
    }

    /// <summary>Plays on the unscaled clock (audio ignores timeScale): isPlaying ends after clip.length / pitch for a non-looping clip.</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_playing, m_paused;
        float m_position, m_lastUpdate, m_oneShotsEnd;
        float m_volume = 1f, m_pitch = 1f;

        static float Now { get { return Time.unscaledTime; } }

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_pitch; } set { Sync(); m_pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get { Sync(); return m_position; }
            set { Sync(); m_position = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
        }

        /// <summary>False on a disabled source or inactive object, as Unity stops those.</summary>
        public bool isPlaying { get { Sync(); return isActiveAndEnabled && ((m_playing && !m_paused) || Now < m_oneShotsEnd); } }

        void Sync()
        {
            float now = Now;
            if (m_playing && !m_paused && clip != null && clip.length > 0f)
            {
                // The position always moves forward by elapsed time × |pitch|. Unity plays a clip
                // backwards at negative pitch, which this stub does not.
                m_position += (now - m_lastUpdate) * Mathf.Abs(m_pitch);
                if (m_position >= clip.length)
                {
                    if (loop) m_position %= clip.length;
                    else { m_playing = false; m_position = 0f; }
                }
            }
            m_lastUpdate = now;
        }

        public void Play()
        {
            Sync();
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            if (m_playing) m_position = 0f;
            m_playing = true;
            m_paused = false;
        }
        public void Stop() { m_playing = false; m_paused = false; m_position = 0f; m_oneShotsEnd = 0f; }
        public void Pause() { Sync(); if (m_playing) m_paused = true; }
        public void UnPause() { Sync(); m_paused = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null || m_pitch == 0f) return;
            m_oneShotsEnd = Mathf.Max(m_oneShotsEnd, Now + clip.length / Mathf.Abs(m_pitch));
        }
    }
}
