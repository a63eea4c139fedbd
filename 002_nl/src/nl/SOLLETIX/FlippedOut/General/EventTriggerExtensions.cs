using System;
using UnityEngine.EventSystems;

namespace nl.SOLLETIX.FlippedOut.General
{
    public static class EventTriggerExtensions
    {
        /// <summary>
        /// Extension to add an action to an EventTrigger
        /// </summary>
        /// <param name="trigger">Trigger to add the action to.</param>
        /// <param name="eventType">Type of EventTrigger in the EventTriggerType enum.</param>
        /// <param name="listener">Action to call.</param>
        public static void AddListener(this EventTrigger trigger, EventTriggerType eventType, Action<BaseEventData> listener)
        {
            // Reuses an existing entry for this event type so one trigger never holds two entries
            // for the same event.
            foreach (EventTrigger.Entry entry in trigger.triggers)
            {
                if (entry.eventID.Equals(eventType))
                {
                    // The listener is wrapped in a lambda, so it cannot be removed later by
                    // passing the same delegate to RemoveListener.
                    entry.callback.AddListener(data => listener.Invoke(data));
                    return;
                }
            }

            // No entry for this event type yet.
            EventTrigger.Entry newEntry = new EventTrigger.Entry { eventID = eventType, callback = new EventTrigger.TriggerEvent() };
            // A new entry needs its own TriggerEvent before listeners can be added to it.
            newEntry.callback.AddListener(data => listener.Invoke(data));
            trigger.triggers.Add(newEntry);
        }
    }
}
