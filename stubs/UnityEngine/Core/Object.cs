// Stand-in for UnityEngine.Object (plain C#, no Unity): Unity's null rules, deferred Destroy, Instantiate, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int s_nextId = 1;
        readonly int m_id = s_nextId++;
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_id; }

        /// <summary>False once destroyed, and for a Component made with new.</summary>
        internal virtual bool IsAlive { get { return !m_destroyed; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.IsAlive; }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return false;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- destruction ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored in this stub, so an asset is destroyed either way, unlike Unity,
        /// which refuses to destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        internal virtual void OnEngineDestroy() { m_destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.m_dontDestroy = true;
        }

        // ---- finding ----
        /// <summary>What Find* look through: the loaded scene's objects first, then those kept by DontDestroyOnLoad.</summary>
        internal static IEnumerable<GameObject> FindOrder() { return Engine.SceneObjects().OrderBy(go => go.transform.root.gameObject.m_dontDestroy); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in FindOrder())
            {
                if (!go.activeInHierarchy) continue;
                // Asking for Object or GameObject gives only the GameObjects in this stub and
                // skips their components, unlike Unity, where asking for Object also returns
                // components.
                if (type.IsAssignableFrom(typeof(GameObject))) { result.Add(go); continue; }
                foreach (var c in go.m_components)
                    if (type.IsInstanceOfType(c) && c.IsAlive && !(c is Behaviour b && !b.enabled)) result.Add(c);
            }
            return result.ToArray();
        }

        // ---- instantiation ----
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position, rotation); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Cloner.CopyObject(original, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            using (Engine.Building())
            {
                clone = Cloner.CloneHierarchy(sourceGo, map);
                clone.name = sourceGo.name + "(Clone)";
                Transform t = clone.transform;
                if (parent != null) t.SetParent(parent, worldPositionStays);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
            }
            return original is GameObject ? clone : (Object)map[original];
        }
    }

    /// <summary>Copies GameObject hierarchies and serialized fields as Instantiate does.</summary>
    internal static class Cloner
    {
        static readonly Assembly s_engine = typeof(Object).Assembly;

        public static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            // first pass: create the objects and components, so references can be remapped
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CreateShells(src, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            return root;
        }

        static GameObject CreateShells(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            map[src] = go;
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform st = src.transform, dt = go.transform;
            if (parent != null) dt.SetParentRaw(parent);
            dt.m_localPosition = st.m_localPosition;
            dt.m_localRotation = st.m_localRotation;
            dt.m_localScale = st.m_localScale;
            map[st] = dt;
            pairs.Add(new KeyValuePair<Component, Component>(st, dt));
            foreach (var c in src.m_components)
            {
                if (c is Transform || !c.IsAlive) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachRaw(nc);
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.m_children.ToArray())
                CreateShells(child.gameObject, dt, map, pairs);
            return go;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            if (f.DeclaringType.Assembly == s_engine || f.DeclaringType.Assembly.GetName().Name == "Plugins") return true;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            // Any struct counts as serializable in this stub, unlike Unity, which serializes only
            // its own value types and structs marked Serializable.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists are accepted through this recursion in this
            // stub, unlike Unity, which does not serialize nested collections.
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && !t.IsAbstract;
        }

        /// <summary>
        /// Fills null serialized fields as Unity's serializer leaves them on scene objects and prefabs:
        /// empty strings, arrays and lists, and new instances of [Serializable] classes.
        /// </summary>
        public static void InitSerializedDefaults(object target, int depth = 0)
        {
            // Nesting stops after depth 4 in this stub, unlike Unity, whose serialization depth
            // limit is 10.
            if (target.GetType().Assembly == s_engine || target.GetType().Assembly.GetName().Name == "Plugins" || depth > 4) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object v = Activator.CreateInstance(t);
                    f.SetValue(target, v);
                    InitSerializedDefaults(v, depth + 1);
                }
            }
        }

        public static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Transform) || f.DeclaringType == typeof(GameObject)) continue;
                if (!IsSerialized(f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        public static object CopyObject(object src, Dictionary<object, object> map)
        {
            var dst = Activator.CreateInstance(src.GetType(), true);
            map[src] = dst;
            CopyFields(src, dst, map);
            return dst;
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : v;
            if (v is Delegate d) return Rebind(d, map);
            if (v.GetType().IsValueType || depth > 8) return v;
            // An object reached through two fields is copied once and stays shared in the clone in
            // this stub, unlike Unity, which gives each field its own copy of a plain Serializable
            // class.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            // The listener list is copied too in this stub, so listeners added with AddListener
            // carry over to the clone, unlike Unity, where only persistent listeners set in the
            // Inspector survive Instantiate.
            if (v is Events.UnityEventBase || (v.GetType().IsSerializable && !v.GetType().IsGenericType))
            {
                var n = Activator.CreateInstance(v.GetType(), true);
                map[v] = n;
                foreach (var f in Fields(v.GetType()))
                    if (!f.IsNotSerialized) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }

        /// <summary>
        /// As Unity remaps a prefab's persistent listeners: a listener that calls an object of the copied
        /// hierarchy (directly, or through the closure of a lambda) calls its copy.
        /// </summary>
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            object target = Remap(d.Target, map, 0);
            return ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }

        static object Remap(object target, Dictionary<object, object> map, int depth)
        {
            if (target is Object o) return map.TryGetValue(o, out var m) ? m : target;
            if (target == null || depth > 4 || !target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) return target;
            var fields = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var old = fields.Select(f => f.GetValue(target)).ToArray();
            var values = old.Select(v => Remap(v, map, depth + 1)).ToArray();
            if (old.Select((v, i) => ReferenceEquals(values[i], v)).All(same => same)) return target;
            object copy = Activator.CreateInstance(target.GetType(), true);
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(copy, values[i]);
            return copy;
        }
    }
}
