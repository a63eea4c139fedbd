// Stand-in for UnityEngine.Camera (plain C#, no Unity): kept settings and real screen/viewport/world maths (rotation ignored).
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }

    public sealed class Camera : Behaviour
    {
        float? m_aspect;
        int m_sampleFrame = -1;
        float m_sampleTime;
        Vector3 m_samplePos, m_velocity;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public bool orthographic { get; set; } = false;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public TransparencySortMode transparencySortMode { get; set; } = TransparencySortMode.Default;

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        /// <summary>Width / height of the render target, unless set (then fixed until ResetAspect).</summary>
        public float aspect
        {
            get { return m_aspect ?? (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }
        public void ResetAspect() { m_aspect = null; }
        public void Render() { }

        /// <summary>World-space velocity: the transform's movement since the frame it was last read, per second.</summary>
        public Vector3 velocity
        {
            get
            {
                if (m_sampleFrame != Time.frameCount)
                {
                    Vector3 pos = transform.position;
                    float dt = Time.time - m_sampleTime;
                    m_velocity = m_sampleFrame >= 0 && dt > 0 ? (pos - m_samplePos) / dt : Vector3.zero;
                    m_sampleFrame = Time.frameCount;
                    m_sampleTime = Time.time;
                    m_samplePos = pos;
                }
                return m_velocity;
            }
        }

        // Half the view's height at a distance in front of the camera.
        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float d = position.z - cam.z, h = HalfHeight(d), w = h * aspect;
            return new Vector3((position.x - cam.x) / (2f * w) + 0.5f, (position.y - cam.y) / (2f * h) + 0.5f, d);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float h = HalfHeight(position.z), w = h * aspect;
            return new Vector3(cam.x + (position.x - 0.5f) * 2f * w, cam.y + (position.y - 0.5f) * 2f * h, cam.z + position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        /// <summary>A ray from the screen point on the near plane, along the camera's forward axis.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 camPos = transform.position;
            return new Ray(origin, orthographic ? Vector3.forward : origin - camPos);
        }

        /// <summary>The world rectangle the camera sees at its own depth plus the given distance (for Renderer.isVisible).</summary>
        internal Rect ViewRect(float distance)
        {
            Vector3 min = ViewportToWorldPoint(new Vector3(0f, 0f, distance)), max = ViewportToWorldPoint(new Vector3(1f, 1f, distance));
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }
    }
}
