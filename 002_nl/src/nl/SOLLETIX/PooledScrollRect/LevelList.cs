/*
 * Keeps a pooled scroll list of LevelInfoData rows drawn with LevelElement. Awake sizes rows from
 * the template's LayoutElement minimum height. AddElement stores each level with its object[] of
 * row type and Action array, the shape LevelElement.PopulateView reads, then calls ScrollMoved
 * with a zero delta. Listeners run when a row near the end of a long list is set up.
 */
using nl.SOLLETIX.FlippedOut.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace nl.SOLLETIX.PooledScrollRect
{
    public class LevelList : PooledScrollRect<LevelInfoData, LevelElement>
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

        public void AddElement(LevelInfoData data, object[] actions)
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
            // Needs at least 10 entries; then indices in the last three fire. With 15 levels,
            // indices 12 to 14 do, each time such a row is set.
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
