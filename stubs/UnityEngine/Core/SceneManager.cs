// Stand-in for UnityEngine.SceneManagement (plain C#, no Unity): scenes are builders registered by the host.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_name;
        internal Scene(string name) { m_name = name; }
        public string name { get { return m_name; } }
        public bool isLoaded { get { return m_name != null; } }
        public bool IsValid() { return !string.IsNullOrEmpty(m_name); }
        public static bool operator ==(Scene a, Scene b) { return a.m_name == b.m_name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_name != b.m_name; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return (m_name ?? "").GetHashCode(); }
    }

    public static class SceneManager
    {
        internal static Scene s_activeScene = new Scene("");
        public static Scene GetActiveScene() { return s_activeScene; }

        /// <summary>Loads the scene at the end of the frame: objects not kept by DontDestroyOnLoad are destroyed.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { Engine.RequestScene(sceneName); return new AsyncOperation(); }
    }
}
