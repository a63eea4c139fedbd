// Stand-in for UnityEngine.UI Graphic, MaskableGraphic, Image, RawImage and Text: they keep their values, draw nothing (plain C#, no Unity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        /// <summary>The material UI graphics share when none is set (Unity's default UI material).</summary>
        public static Material defaultGraphicMaterial
        {
            get { if (s_DefaultUI == null) { s_DefaultUI = new Material(Shader.Find("UI/Default")); s_DefaultUI.name = "Default UI Material"; } return s_DefaultUI; }
        }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>
        /// Only stored: EventSystem.Send never reads it, so a graphic with raycastTarget false
        /// still receives events there, whereas Unity's GraphicRaycaster skips such graphics.
        /// </summary>
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        protected Image() { }
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage() { }
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        protected Text() { }
        /// <summary>Setting null gives "".</summary>
        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
