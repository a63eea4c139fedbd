// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (plain C#, no Unity).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        internal override bool IsAlive { get { return !m_destroyed && !ReferenceEquals(m_gameObject, null); } }
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject?.transform; } }
        public override string name { get { return m_gameObject?.name; } set { if (m_gameObject != null) m_gameObject.name = value; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_gameObject.GetComponents(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null) { m_gameObject.BroadcastMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                // Unity sends OnEnable or OnDisable at once; here Engine.EnabledChanged sends them
                // only when no Engine.Building scope is open, otherwise they wait for that scope
                // to end.
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return IsAlive && m_enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // Not copied by Instantiate: a clone wakes and starts on its own, as in Unity.
        [NonSerialized] internal bool m_awoken, m_started, m_enableSent;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        internal readonly List<Engine.Invocation> m_invokes = new List<Engine.Invocation>();

        /// <summary>
        /// Only stored in this stub; Unity reads it to skip the OnGUI layout pass.
        /// </summary>
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!IsAlive || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            var co = StartCoroutine(routine);
            if (co != null) co.m_methodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_stopped = true; }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in m_coroutines) if (c.m_stack.Count > 0 && c.m_stack.ToArray()[c.m_stack.Count - 1] == routine) c.m_stopped = true;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in m_coroutines) if (c.m_methodName == methodName) c.m_stopped = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in m_coroutines) c.m_stopped = true;
        }

        public void Invoke(string methodName, float time) { m_invokes.Add(new Engine.Invocation(methodName, Time.time + time, -1f)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { m_invokes.Add(new Engine.Invocation(methodName, Time.time + time, repeatRate)); }
        public void CancelInvoke() { m_invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_invokes.RemoveAll(i => i.Method == methodName); }
        public bool IsInvoking() { return m_invokes.Count > 0; }
        public bool IsInvoking(string methodName) { return m_invokes.Exists(i => i.Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
