// Stand-in for UnityEngine.Material and Shader (plain C#, no Unity): properties are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        internal Renderer m_owner;

        Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) { return m_floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetColor(string name, Color value) { m_colors[name] = value; }
        /// <summary>White for "_Color" until set, as a default material has; else clear.</summary>
        public Color GetColor(string name) { return m_colors.TryGetValue(name, out var v) ? v : name == "_Color" ? Color.white : Color.clear; }
        public void SetTexture(string name, Texture value) { m_textures[name] = value; }
        public Texture GetTexture(string name) { return m_textures.TryGetValue(name, out var v) ? v : null; }
        /// <summary>
        /// This always returns true and prepares nothing for drawing, while Unity activates the
        /// shader pass here.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, float> s_globalFloats = new Dictionary<string, float>();

        /// <summary>Stand-in: any name is found (and named so); register shaders loaded through Resources with Resources.Register.</summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static void SetGlobalFloat(string name, float value) { s_globalFloats[name] = value; }
        public static float GetGlobalFloat(string name) { return s_globalFloats.TryGetValue(name, out var v) ? v : 0f; }
    }
}
