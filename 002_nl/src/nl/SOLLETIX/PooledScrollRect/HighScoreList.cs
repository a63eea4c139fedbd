/*
 * Keeps a pooled scroll list of HighscoreData rows drawn with HighscoreElement. Awake takes the
 * row size from the template's LayoutElement minimum height. AddElement stores each entry with its
 * actions and then calls ScrollMoved with a zero delta, the same handler that scrolling uses;
 * ClearElements empties both stores. Registered listeners run when a row near the end of a list of
 * more than nine entries is set up.
 */
using nl.SOLLETIX.FlippedOut.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace nl.SOLLETIX.PooledScrollRect
{
    public class HighScoreList : PooledScrollRect<HighscoreData, HighscoreElement>
    {
        private ListEndEvent evt = new ListEndEvent();

        public int ElementCount => _scrollListData.Count;

        public void AddListener(UnityAction listener)
        {
            evt.AddListener(listener);
        }

        private void Awake()
        {
            LayoutElement element = Template.GetComponent<LayoutElement>();
            ElementSize = element.minHeight;
        }

        public void AddElement(HighscoreData data, Action[] actions)
        {
            _scrollListData.Add(data);
            actionsForItem.Add(data, actions);
            ScrollMoved(Vector2.zero);
        }

        public void ClearElements()
        {
            _scrollListData.Clear();
            actionsForItem.Clear();
        }

        protected override void SetRowCallback(int index)
        {
            // Fires for the last three indices once there are at least 10 entries. With 12
            // entries, indices 9, 10 and 11 fire, and they fire again each time such a row is set.
            if (_scrollListData.Count > 9 && index >= _scrollListData.Count - 3)
            {
                evt.Invoke();
            }
        }

        class ListEndEvent : UnityEvent
        {
        }
    }
}
