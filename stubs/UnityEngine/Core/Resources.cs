// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject (plain C#, no Unity):
// text assets come from files under a Resources folder, everything else from a registry the host fills.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            // Only the constructor runs here, while Unity also calls Awake and OnEnable on the new
            // instance.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_registry = new Dictionary<string, Object>();

        /// <summary>The folder that text assets are read from: UNITY_RESOURCES, else the first 002_nl/Resources found upwards.</summary>
        public static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                if (!string.IsNullOrEmpty(env)) return env;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        string candidate = Path.Combine(dir.FullName, "002_nl", "Resources");
                        if (Directory.Exists(candidate)) return candidate;
                    }
                return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
        }

        /// <summary>Stand-in only: the host registers an asset under its Resources path ("Blocks/0 Block_Solid").</summary>
        public static void Register(string path, Object asset)
        {
            if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path);
            s_registry[path] = asset;
        }

        static Object Convert(Object o, Type type)
        {
            if (o == null || type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static IEnumerable<Object> TextAssets(string path, bool folder)
        {
            string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            IEnumerable<string> files;
            if (folder) files = Directory.Exists(full) ? Directory.GetFiles(full, "*", SearchOption.AllDirectories) : new string[0];
            else
            {
                string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
                files = Directory.Exists(dir) ? Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem) : new string[0];
            }
            return files.Where(f => !f.EndsWith(".meta")).OrderBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.Ordinal)
                .Select(f => (Object)new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f)));
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (s_registry.TryGetValue(path, out var o)) { var c = Convert(o, type); if (c != null) return c; }
            if (type.IsAssignableFrom(typeof(TextAsset))) return TextAssets(path, false).FirstOrDefault();
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type type)
        {
            string prefix = path.TrimEnd('/');
            var found = s_registry.Where(kv => kv.Key == prefix || prefix.Length == 0 || kv.Key.StartsWith(prefix + "/"))
                .OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => Convert(kv.Value, type)).Where(x => x != null).ToList();
            if (type.IsAssignableFrom(typeof(TextAsset))) found.AddRange(TextAssets(prefix, true));
            return found.ToArray();
        }

        /// <summary>
        /// The body is empty, so the asset stays in memory, while Unity unloads it.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        /// <summary>
        /// No asset is unloaded here, while Unity's call unloads the assets that nothing references
        /// any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
