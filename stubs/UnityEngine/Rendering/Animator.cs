// Stand-in for UnityEngine.Animator (plain C#, no Unity): parameters and the played state are kept; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        T Get<T>(string name) { return m_parameters.TryGetValue(name, out var v) && v is T t ? t : default(T); }
        public bool GetBool(string name) { return Get<bool>(name); }
        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public int GetInteger(string name) { return Get<int>(name); }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        /// <summary>A trigger stays set (GetBool is true) until ResetTrigger: there is no state machine to consume it.</summary>
        public void SetTrigger(string name) { m_parameters[name] = true; }
        public void ResetTrigger(string name) { m_parameters[name] = false; }

        /// <summary>Stand-in: the state last given to Play (there is no state machine).</summary>
        internal string m_state;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { m_state = stateName; }
    }
}
