// Stand-in for UnityEngine.GameObject (plain C#, no Unity): components, activation, tags, layers, find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;
        internal bool m_isAsset;
        internal bool m_wasActive;
        internal long m_created;
        Transform m_transform;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_transform = rect ? new RectTransform() : new Transform();
            AttachRaw(m_transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored in this stub, unlike Unity, which reports an error for a layer outside
        /// 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored in this stub, unlike Unity, which throws when the tag is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value; } }
        public bool CompareTag(string tag) { return m_tag == tag; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }
        public bool isStatic { get; set; }
        /// <summary>
        /// Always the active scene in this stub, even for an object kept by DontDestroyOnLoad,
        /// unlike Unity, which gives the scene the object belongs to.
        /// </summary>
        public Scene scene { get { return SceneManager.GetActiveScene(); } }
        internal bool IsAsset { get { return m_transform.root.gameObject.m_isAsset; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Engine.RefreshActivation(this);
        }

        internal void AttachRaw(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        // Types whose required components are being added: two components that require each other add once each.
        static readonly List<(GameObject, Type)> s_requiring = new List<(GameObject, Type)>();
        public Component AddComponent(Type type)
        {
            s_requiring.Add((this, type));
            try
            {
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                        if (rt != null && GetComponent(rt) == null && !rt.IsAbstract && !s_requiring.Contains((this, rt))) AddComponent(rt);
            }
            finally { s_requiring.Remove((this, type)); }
            if (type == typeof(RectTransform) && !(m_transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.CopyFrom(m_transform);
                m_components.Remove(m_transform);
                m_transform = rt;
                AttachRaw(rt);
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(c);
            AttachRaw(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c) && c.IsAlive) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components) if (c.GetType().Name == type && c.IsAlive) return c;
            return null;
        }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_components.Where(c => type.IsInstanceOfType(c) && c.IsAlive).ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list, true);
            return list.ToArray();
        }
        // As Unity: the object called on is always searched; includeInactive decides which children are.
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list, bool root = false)
        {
            if (!root && !includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.m_children) Collect(child.gameObject, type, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent(type) : null;
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_components.ToArray())
                if (c is MonoBehaviour mb && mb.IsAlive) received |= Engine.Call(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored in this stub, so a missing receiver is never
            // reported, unlike Unity, which logs an error under RequireReceiver.
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>()) Engine.Call(mb, methodName, value, true);
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (var go in FindOrder())
                    if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var t = go.transform.Find(string.Join("/", parts.Skip(1)));
                        if (parts.Length == 1) return go;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return FindOrder().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// Any string is accepted in this stub, and a tag that is not defined matches nothing and
        /// gives an empty array, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return FindOrder().Where(go => go.m_tag == tag && go.activeInHierarchy).ToArray();
        }

        internal override void OnEngineDestroy()
        {
            base.OnEngineDestroy();
            foreach (var c in m_components) c.m_destroyed = true;
        }
    }
}
