// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (plain C#, no Unity): exposed parameters are kept.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>Unity makes mixers as assets; here the host creates one with the public constructor.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_parameters[name] = value; return true; }
        /// <summary>False (and 0) for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) { return m_parameters.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
