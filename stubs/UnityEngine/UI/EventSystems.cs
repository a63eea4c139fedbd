// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, event data, handler interfaces, EventTrigger (plain C#, no Unity).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's EventSystem answers this from its current input module, which tracks where each
    /// pointer last hit. This stub reads only the static flag and never looks at pointerId or at
    /// any module.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour() { }
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        /// <summary>The first enabled EventSystem (registered in OnEnable, removed in OnDisable), or null.</summary>
        public static EventSystem current { get { return s_systems.Count > 0 ? s_systems[0] : null; } }

        /// <summary>Stand-in only: what IsPointerOverGameObject answers for every pointer (false until the host sets it).</summary>
        public static bool PointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject() { return PointerOverGameObject; }
        public bool IsPointerOverGameObject(int pointerId) { return PointerOverGameObject; }

        protected override void OnEnable() { base.OnEnable(); s_systems.Add(this); }
        protected override void OnDisable() { s_systems.Remove(this); base.OnDisable(); }

        static readonly List<(GameObject target, EventTriggerType type, PointerEventData data)> s_queued = new List<(GameObject, EventTriggerType, PointerEventData)>();

        /// <summary>
        /// Stand-in only: delivers the event as Send does, but in the current EventSystem's next Update, where
        /// Unity's input module sends pointer events (after that frame's FixedUpdate).
        /// </summary>
        public static void Queue(GameObject target, EventTriggerType type, PointerEventData data = null) { s_queued.Add((target, type, data)); }

        void Update()
        {
            if (this != current) return;
            var queued = s_queued.ToArray();
            s_queued.Clear();
            foreach (var e in queued) Send(e.target, e.type, e.data);
        }

        /// <summary>
        /// Stand-in only: delivers a pointer event to target as the input module would after its raycast hit target.
        /// Nothing happens when target is inactive or a CanvasGroup above it stops raycasts. Enter/Exit go to target
        /// and each of its parents; the other events go to the first object from target upwards that handles them.
        /// Handlers are the matching I*Handler methods of active, enabled components; EventTrigger entries included.
        /// Returns whether some component handled the event.
        /// </summary>
        public static bool Send(GameObject target, EventTriggerType type, PointerEventData data)
        {
            if (target == null || !target.activeInHierarchy || !RaycastAllowed(target.transform)) return false;
            if (data == null) data = new PointerEventData(current);
            bool all = type == EventTriggerType.PointerEnter || type == EventTriggerType.PointerExit, handled = false;
            // Unity sends Exit and Enter only below the object that the old and new targets share,
            // so parents the pointer stays over get nothing. This loop gives Enter or Exit to
            // every parent up to the root each time.
            for (Transform t = target.transform; t != null && (all || !handled); t = t.parent)
                handled |= Execute(t.gameObject, type, data);
            return handled;
        }

        static bool RaycastAllowed(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) return true;
            }
            return true;
        }

        static bool Execute(GameObject go, EventTriggerType type, PointerEventData data)
        {
            bool any = false;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!c || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                bool hit = true;
                switch (type)
                {
                    case EventTriggerType.PointerEnter: if (c is IPointerEnterHandler h0) h0.OnPointerEnter(data); else hit = false; break;
                    case EventTriggerType.PointerExit: if (c is IPointerExitHandler h1) h1.OnPointerExit(data); else hit = false; break;
                    case EventTriggerType.PointerDown: if (c is IPointerDownHandler h2) h2.OnPointerDown(data); else hit = false; break;
                    case EventTriggerType.PointerUp: if (c is IPointerUpHandler h3) h3.OnPointerUp(data); else hit = false; break;
                    case EventTriggerType.PointerClick: if (c is IPointerClickHandler h4) h4.OnPointerClick(data); else hit = false; break;
                    case EventTriggerType.BeginDrag: if (c is IBeginDragHandler h5) h5.OnBeginDrag(data); else hit = false; break;
                    case EventTriggerType.Drag: if (c is IDragHandler h6) h6.OnDrag(data); else hit = false; break;
                    case EventTriggerType.EndDrag: if (c is IEndDragHandler h7) h7.OnEndDrag(data); else hit = false; break;
                    // Drop, Scroll, Select, Submit and the other types that have no interface here
                    // reach only EventTrigger components, through their Execute. Unity also
                    // delivers them to any component implementing IDropHandler, IScrollHandler and
                    // the like, and its EventTrigger receives them through those interfaces.
                    default: if (c is EventTrigger et) et.Execute(type, data); else hit = false; break;
                }
                any |= hit;
            }
            return any;
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;

        protected EventTrigger() { }

        public List<Entry> triggers
        {
            get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
            set { m_Delegates = value; }
        }

        internal void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
    }
}
