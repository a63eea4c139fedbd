/*
 * Moves a UI element with the pointer while it is dragged. Awake finds the RectTransform and adds
 * a Drag entry to the required EventTrigger that calls OnDrag, so the listener exists without
 * Inspector setup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class DragComponent : MonoBehaviour
{
    RectTransform rectTransform;

    public void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        EventTrigger et = GetComponent<EventTrigger>();
        EventTrigger.Entry etDrag = new EventTrigger.Entry();
        etDrag.eventID = EventTriggerType.Drag;
        etDrag.callback.AddListener(OnDrag);
        et.triggers.Add(etDrag);
    }

    public void OnDrag(BaseEventData eventData)
    {
        // Only pointer events carry a delta, so other event data is ignored.
        PointerEventData pointerEvent = eventData as PointerEventData;
        if (pointerEvent == null)
        {
            return;
        }
        Vector3 pos = rectTransform.position;
        pos.x += pointerEvent.delta.x;
        pos.y += pointerEvent.delta.y;
        rectTransform.position = pos;
    }
}
