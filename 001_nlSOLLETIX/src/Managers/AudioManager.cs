/*
 * Provides a single scene-wide audio service: one background-music source on this object, plus
 * short-lived sound-effect objects cloned from a template and parented under it. The static API
 * forwards to the singleton instance, which loads clips from Resources by name, sets their base
 * volume on an AudioController, and plays them. The master, music and effect volumes and the mute
 * flags are kept here; each setter pushes the new state to the template and to every AudioSource
 * under this object. Optional string parameters can set further AudioSource settings after a clip
 * starts.
 */
namespace nl.SOLLETIX.Managers
{
    using System.Collections.Generic;

    using nl.SOLLETIX.Audio;
    using nl.SOLLETIX.Utils.Behaviours;
    using UnityEngine;

    /// <summary>
    ///     Stores basic sound data. Be aware of memory usage. Should only be used for sounds that need to be loaded once and
    ///     can be played multiple times.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(AudioController))]
    public class AudioManager : SingletonBehaviour<AudioManager>
    {
        /// <summary>
        /// Scales both the music and the effect volume; 1 means no reduction.
        /// </summary>
        private float m_masterVolume = 1;

        private float m_bgmVolume = 1;
        private float m_sfxVolume = 1;

        /// <summary>
        /// These flags are combined with m_muted by IsBGMMuted and IsSFXMuted, so clearing one of
        /// them does not unmute while the global mute is on.
        /// </summary>
        private bool m_bgmMuted;
        private bool m_sfxMuted;

        /// <summary>
        /// Source and controller on this object that play the background music; they are fetched in
        /// Awake, so the volume and mute setters need Awake to have run first.
        /// </summary>
        private AudioSource m_audioComponent;
        private AudioController m_audioControllerComponent;

        /// <summary>
        /// Template cloned for each effect; it is not parented under this object, so the update
        /// methods set its volume and mute directly instead of through GetComponentsInChildren.
        /// </summary>
        private GameObject m_sfxPrefab;

        #region Properties
        public float MasterVolume
        {
            get
            {
                return this.m_masterVolume;
            }

            // Both channels are refreshed because the master value is part of each channel's
            // volume.
            set
            {
                this.m_masterVolume = value;
                this.UpdateBGMVolume();
                this.UpdateSFXVolume();
            }
        }

        public float BGMVolume
        {
            get
            {
                return this.m_bgmVolume;
            }

            set
            {
                this.m_bgmVolume = value;
                this.UpdateBGMVolume();
            }
        }

        public float SFXVolume
        {
            get
            {
                return this.m_sfxVolume;
            }

            set
            {
                this.m_sfxVolume = value;
                this.UpdateSFXVolume();
            }
        }

        private bool m_muted;

        public bool Muted
        {
            get
            {
                return this.m_muted;
            }

            set
            {
                this.m_muted = value;
                this.UpdateAudioMuted();
            }
        }

        public bool BGMMuted
        {
            get
            {
                return this.m_bgmMuted;
            }

            set
            {
                this.m_bgmMuted = value;
                this.UpdateAudioMuted();
            }
        }

        public bool SFXMuted
        {
            get
            {
                return this.m_sfxMuted;
            }

            set
            {
                this.m_sfxMuted = value;
                this.UpdateAudioMuted();
            }
        }
        #endregion

        /// <summary>
        /// Builds the effect template before fetching this object's own components, and marks this
        /// object's controller as the music controller.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // The template is created in code with an AudioSource and an AudioController, so
            // effects need no prefab asset.
            this.m_sfxPrefab = new GameObject { name = "SFX Prefab" };
            var sfxAudioSource = this.m_sfxPrefab.AddComponent<AudioSource>();
            sfxAudioSource.volume = GetSFXVolume();
            this.m_sfxPrefab.AddComponent<AudioController>();

            this.m_audioComponent = this.GetComponent<AudioSource>();
            this.m_audioControllerComponent = this.GetComponent<AudioController>();

            this.m_audioControllerComponent.m_isBgm = true;
        }

        #region Public Functions
        /// <summary>
        /// Gives 0 when music is muted, otherwise master times music volume, for example 0.5 * 0.8
        /// = 0.4.
        /// </summary>
        public static float GetBGMVolume()
        {
            return IsBGMMuted() ? 0 : Instance.MasterVolume * Instance.BGMVolume;
        }

        public static float GetSFXVolume()
        {
            return IsSFXMuted() ? 0 : Instance.MasterVolume * Instance.SFXVolume;
        }

        public static bool IsMuted()
        {
            return Instance.m_muted;
        }

        /// <summary>
        /// True when either the global mute or the music mute is set.
        /// </summary>
        public static bool IsBGMMuted()
        {
            return IsMuted() || Instance.m_bgmMuted;
        }

        public static bool IsSFXMuted()
        {
            return IsMuted() || Instance.m_sfxMuted;
        }

        /// <summary>
        ///     Plays a BGM.
        /// </summary>
        /// <param name="a_fileName"> The name of the file in 'Resources/' folder (not include extension) </param>
        /// <param name="a_volume"> The volume to playback the sound. Value between 0 and 1 </param>
        public static AudioSource PlayBGM(string a_fileName, float a_volume = 1f)
        {
            return Instance.InstancePlayBGM(a_fileName, a_volume);
        }

        public static AudioSource PlayBGM(string a_fileName, float a_volume, Dictionary<string, string> a_params)
        {
            return Instance.InstancePlayBGM(a_fileName, a_volume, a_params);
        }

        /// <summary>
        /// Plays whatever clip is still assigned; StopBGM leaves the clip in place, so resuming
        /// after a stop plays the same clip again.
        /// </summary>
        public static AudioSource ResumeBGM()
        {
            Instance.m_audioComponent.Play();

            return Instance.m_audioComponent;
        }

        /// <summary>
        ///     Stops a previously playing BGM.
        /// </summary>
        public static AudioSource StopBGM()
        {
            // An empty name takes the stop branch of InstancePlayBGM, which returns the source
            // without loading anything.
            return Instance.InstancePlayBGM("", 1f);
        }

        public static AudioSource PlaySFX(string a_fileName, float a_volume = 1f)
        {
            return Instance.InstancePlaySFX(a_fileName, a_volume);
        }
        public static AudioSource PlaySFX(string a_fileName, Vector3 a_position, float a_volume = 1f)
        {
            return Instance.InstancePlaySFX(a_fileName, a_position, a_volume);
        }

        /// <summary>
        /// Playback is started first if needed, so a fade-in also works after StopBGM.
        /// </summary>
        public static void FadeInBGM(float a_duration)
        {
            if (!Instance.m_audioComponent.isPlaying)
            {
                ResumeBGM();
            }

            Instance.m_audioControllerComponent.FadeIn(a_duration);
        }

        public static void FadeOutBGM(float a_duration)
        {
            Instance.m_audioControllerComponent.FadeOut(a_duration);
        }
        #endregion

        /// <summary>
        /// Sources with an AudioController take its IsMuted value; other sources fall back to the
        /// music flag on this object's own transform and to the effect flag on children.
        /// </summary>
        private void UpdateAudioMuted()
        {
            this.m_sfxPrefab.GetComponent<AudioSource>().mute = IsSFXMuted();

            // GetComponentsInChildren also returns this object's own AudioSource, so the music
            // source is updated in this loop as well.
            foreach (var source in this.GetComponentsInChildren<AudioSource>())
            {
                var controller = source.GetComponent<AudioController>();

                if (controller != null)
                {
                    source.mute = controller.IsMuted;
                }
                else
                {
                    source.mute = source.transform == this.transform ? IsBGMMuted() : IsSFXMuted();
                }

            }

            // Volumes set while muted were stored as 0, so they are read again.
            this.UpdateBGMVolume();
            this.UpdateSFXVolume();
        }

        /// <summary>
        /// The music volume comes from the controller's Volume rather than from GetBGMVolume, so
        /// what it includes depends on AudioController.
        /// </summary>
        private void UpdateBGMVolume()
        {
            this.m_audioComponent.volume = this.m_audioControllerComponent.Volume;
        }

        private void UpdateSFXVolume()
        {
            // The template takes master times effect volume without the mute check; muting is
            // applied to it through its mute flag instead.
            this.m_sfxPrefab.GetComponent<AudioSource>().volume = this.m_masterVolume * this.m_sfxVolume;

            foreach (var source in this.GetComponentsInChildren<AudioSource>())
            {
                // This object's own source is skipped here, because the music volume is set by
                // UpdateBGMVolume.
                if (source.transform != this.transform)
                {
                    var controller = source.GetComponent<AudioController>();

                    source.volume = controller ? controller.Volume : GetSFXVolume();
                }
            }
        }

        /// <summary>
        /// A null or empty name stops the music; otherwise the clip is loaded, its base volume is
        /// set on the controller, and playback starts.
        /// </summary>
        private AudioSource InstancePlayBGM(string a_fileName, float a_volume = 1f)
        {
            if (string.IsNullOrEmpty(a_fileName))
            {
                this.m_audioComponent.Stop();

                return this.m_audioComponent;
            }

            // Loading returns null both when the path is missing and when the asset is not an
            // AudioClip; in either case the previous clip has already been replaced.
            this.m_audioComponent.clip = Resources.Load(a_fileName) as AudioClip;

            if (this.m_audioComponent.clip == null)
            {
                Debug.LogError("Could not load audio file at path 'Resources/" + a_fileName + "'");

                return null;
            }

            var controller = this.m_audioComponent.GetComponent<AudioController>();

            // The base volume is stored before the source volume is read back from the controller,
            // so Volume reflects the new value.
            controller.m_baseVolume = a_volume;
            this.m_audioComponent.volume = controller.Volume;

            this.m_audioComponent.Play();

            return this.m_audioComponent;
        }

        /// <summary>
        /// Parameters are applied after playback has started, and only when the clip loaded.
        /// </summary>
        private AudioSource InstancePlayBGM(string a_filename, float a_volume, Dictionary<string, string> a_params)
        {
            var source = this.InstancePlayBGM(a_filename, a_volume);
            return this.ParseParameters(source, a_params);
        }

        /// <summary>
        /// Each call makes a new clone, so overlapping calls play at the same time rather than
        /// cutting each other off.
        /// </summary>
        private AudioSource InstancePlaySFX(string a_fileName, float a_volume = 1f)
        {
            if (string.IsNullOrEmpty(a_fileName))
            {
                return null;
            }

            // Parenting under this object lets the mute and volume updates reach the clone through
            // GetComponentsInChildren.
            var sfx = Instantiate(this.m_sfxPrefab, this.transform);
            var sourceComponent = sfx.GetComponent<AudioSource>();

            sourceComponent.clip = Resources.Load(a_fileName) as AudioClip;
            
            if(sourceComponent.clip == null)
            {
                // The clone is removed when the clip fails to load, so no silent object is left
                // behind.
                Destroy(sfx);
                Debug.LogError("Could not load audio file at path 'Resources/" + a_fileName + "'");

                return null;
            }

            // Naming the clone after the clip makes it easy to tell effects apart in the
            // hierarchy.
            sfx.name = sourceComponent.clip.name;
            var controller = sfx.GetComponent<AudioController>();

            controller.m_baseVolume = a_volume;
            sourceComponent.volume = controller.Volume;

            sourceComponent.Play();

            // The clone is destroyed after the clip's length in seconds, so the returned source is
            // only usable until then.
            Destroy(sfx, sourceComponent.clip.length);

            return sourceComponent;
        }

        /// <summary>
        /// Setting spatialBlend to 1 makes the effect fully 3D, so it is heard from the given
        /// position.
        /// </summary>
        private AudioSource InstancePlaySFX(string a_fileName, Vector3 a_position, float a_volume = 1f)
        {
            var source = this.InstancePlaySFX(a_fileName, a_volume);
            if(source != null)
            {
                source.spatialBlend = 1f;
                source.transform.position = a_position;
            }
            return source;
        }

        private AudioSource InstancePlaySFX(string a_filename, float a_volume, Dictionary<string, string> a_params)
        {
            var source = this.InstancePlaySFX(a_filename, a_volume);
            return this.ParseParameters(source, a_params);
        }

        /// <summary>
        /// Unknown keys are ignored without a log entry; a null source or null dictionary returns
        /// the source untouched.
        /// </summary>
        private AudioSource ParseParameters(AudioSource a_source, Dictionary<string, string> a_params)
        {
            if (a_source == null || a_params == null)
            {
                return a_source;
            }

            foreach (var keyValuePair in a_params)
            {
                // Values are lower-cased before parsing, so "True" and "TRUE" both count as true.
                var value = keyValuePair.Value.ToLower();
                // Only the exact text "true" gives true; anything else, including "1" or "yes",
                // gives false.
                var boolValue = value.Equals("true");
                float floatValue;
                // Parsed once for every key, whether or not the key uses a float.
                bool floatSuccess = float.TryParse(value, out floatValue);

                // Keys are compared in lower case, and "mute" and "muted" lead to the same case.
                switch (keyValuePair.Key.ToLower())
                {
                    case "mute":
                    case "muted":
                        var audioController = a_source.GetComponent<AudioController>();

                        if (audioController != null)
                        {
                            audioController.m_muted = boolValue;
                            // The source's mute is taken from IsMuted rather than from the parsed
                            // value, so it also depends on the other mute state in
                            // AudioController.
                            a_source.mute = audioController.IsMuted;
                        }
                        else
                        {
                            Debug.LogError("Missing AudioController component to set the mute parameter");
                        }

                        break;
                    case "bypass effects":
                        a_source.bypassEffects = boolValue;
                        break;
                    case "bypass listener effects":
                        a_source.bypassListenerEffects = boolValue;
                        break;
                    case "bypass reverb zones":
                        a_source.bypassReverbZones = boolValue;
                        break;
                    case "play on awake":
                        a_source.playOnAwake = boolValue;
                        break;
                    case "loop":
                        a_source.loop = boolValue;
                        break;
                    // Priority must be an integer; a value such as "128.0" is logged as invalid.
                    case "priority":
                        int intValue;
                        if (int.TryParse(value, out intValue))
                        {
                            a_source.priority = intValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "pitch":
                        if (floatSuccess)
                        {
                            a_source.pitch = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "stereo pan":
                        if (floatSuccess)
                        {
                            a_source.panStereo = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "spatial blend":
                        if (floatSuccess)
                        {
                            a_source.spatialBlend = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "reverb zone mix":
                        if (floatSuccess)
                        {
                            a_source.reverbZoneMix = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "doppler level":
                        if (floatSuccess)
                        {
                            a_source.dopplerLevel = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "spread":
                        if (floatSuccess)
                        {
                            a_source.spread = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    // The integer is cast directly to AudioRolloffMode, so the value is given as
                    // the enum's number and not its name.
                    case "volume rolloff":
                        int rollOff;
                        if (int.TryParse(value, out rollOff))
                        {
                            a_source.rolloffMode = (AudioRolloffMode)rollOff;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "min distance":
                        if (floatSuccess)
                        {
                            a_source.minDistance = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    case "max distance":
                        if (floatSuccess)
                        {
                            a_source.maxDistance = floatValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    // Expects three comma-separated numbers, with or without parentheses, for
                    // example "(1, 2, 3)".
                    case "position":
                        Vector3 vecValue;
                        if (TryParse(value, out vecValue))
                        {
                            a_source.transform.position = vecValue;
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    // The three numbers are Euler angles in degrees, turned into a rotation by
                    // Quaternion.Euler.
                    case "rotation":
                        if (TryParse(value, out vecValue))
                        {
                            a_source.transform.rotation = Quaternion.Euler(vecValue);
                        }
                        else
                        {
                            LogParameterError(keyValuePair);
                        }
                        break;
                    // Sets the controller's music flag on the source.
                    case "is bgm":
                        var controller = a_source.GetComponent<AudioController>();
                        if (controller != null)
                        {
                            controller.m_isBgm = boolValue;
                        }
                        else
                        {
                            Debug.LogError("Missing AudioController component to set the mute parameter");
                        }
                        break;
                    default:
                        break;
                }
            }

            return a_source;
        }

        private static void LogParameterError(KeyValuePair<string, string> a_paramPair)
        {
            Debug.LogError("Invalid parameter " + a_paramPair.Value + " for " + a_paramPair.Key);
        }

        /// <summary>
        /// Parses text such as "(1, 2, 3)" into a Vector3; the result is Vector3.zero whenever it
        /// returns false.
        /// </summary>
        public static bool TryParse(string s, out Vector3 result)
        {
            result = Vector3.zero;

            // The outer parentheses are removed only when both are present.
            if (s.StartsWith("(") && s.EndsWith(")"))
            {
                s = s.Substring(1, s.Length - 2);
            }

            var sArray = s.Split(',');

            // A string without a comma stops here; two parts pass this check but then fail the bit
            // test below.
            if (sArray.Length < 2) return false;

            // store as a flag so we know which floats failed to parse

            var parsed = 0;
            var fArray = new float[3];

            // At most three parts are read, so "1,2,3,4" still parses and the fourth value is
            // ignored.
            for (var i = 0; i < sArray.Length && i < 3; i++)
            {
                if (float.TryParse(sArray[i], out fArray[i]))
                {
                    // Each component that parses sets its own bit: x adds 1, y adds 2 and z adds
                    // 4.
                    parsed += 1 << i;
                }
            }

            // Only 7 means all three parsed; for example "1,2" gives 1 + 2 = 3 and fails.
            if (parsed != 7) return false;
            result = new Vector3(fArray[0], fArray[1], fArray[2]);

            return true;
        }

    }
}
