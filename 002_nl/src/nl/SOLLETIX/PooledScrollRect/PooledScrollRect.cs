using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace nl.SOLLETIX.PooledScrollRect
{
    /// <summary>
    /// A vertical list that shows any number of items with only as many rows as fit in view: rows
    /// copied from Template are reused for whichever items the scroll position shows. Sits on the
    /// object of the ScrollRect it lists in; rows go under that ScrollRect's content.
    /// </summary>
    public abstract class PooledScrollRect<TData, TElement> : MonoBehaviour where TElement : PooledScrollRectElement<TData>
    {
        /// <summary>
        /// The row that every pooled row is copied from.
        /// </summary>
        public TElement Template;

        /// <summary>
        /// Height of one row in the content's units; row i sits ElementSize * i below the top.
        /// </summary>
        public float ElementSize;

        /// <summary>
        /// The listed items, in display order.
        /// </summary>
        protected List<TData> _scrollListData = new List<TData>();

        /// <summary>
        /// The actions handed to a row's Setup together with each item.
        /// </summary>
        protected Dictionary<TData, object[]> actionsForItem = new Dictionary<TData, object[]>();

        private readonly List<TElement> rows = new List<TElement>();
        private ScrollRect sr_scrollRect;

        /// <summary>
        /// The ScrollRect on this object, looked up on first use.
        /// </summary>
        private ScrollRect ListScrollRect
        {
            get
            {
                if (sr_scrollRect == null)
                {
                    sr_scrollRect = GetComponent<ScrollRect>();
                }
                return sr_scrollRect;
            }
        }

        private void OnEnable()
        {
            ListScrollRect.onValueChanged.AddListener(ScrollMoved);
            // Items added while the list was hidden are laid out now.
            ScrollMoved(Vector2.zero);
        }

        private void OnDisable()
        {
            ListScrollRect.onValueChanged.RemoveListener(ScrollMoved);
        }

        /// <summary>
        /// Lays the rows out for the current scroll position and sets each shown row up with its
        /// item, whatever the value passed; the ScrollRect calls it on every move. The content
        /// grows to the height of all items, the first shown item is the one at the top edge of
        /// the view, and rows left without an item are hidden. Does nothing while the list is
        /// hidden.
        /// </summary>
        public void ScrollMoved(Vector2 a_value)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            RectTransform content = ListScrollRect.content;
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _scrollListData.Count * ElementSize);

            // One row more than fits, so a row partly scrolled out still leaves the view filled.
            // Example: a 500 high view with rows of 100 uses 6 rows.
            RectTransform view = ListScrollRect.viewport != null ? ListScrollRect.viewport : (RectTransform)ListScrollRect.transform;
            int rowCount = Mathf.Min(Mathf.CeilToInt(view.rect.height / ElementSize) + 1, _scrollListData.Count);
            while (rows.Count < rowCount)
            {
                rows.Add(Instantiate(Template, content));
            }

            // The content's y position is how far it is scrolled up; at 250 with rows of 100 the
            // first shown item is item 2. Near the end the rows stop at the last item.
            int firstIndex = Mathf.Clamp(Mathf.FloorToInt(content.anchoredPosition.y / ElementSize), 0, Mathf.Max(0, _scrollListData.Count - rowCount));

            for (int i = 0; i < rows.Count; i++)
            {
                TElement row = rows[i];
                int index = firstIndex + i;
                if (i >= rowCount || index >= _scrollListData.Count)
                {
                    row.gameObject.SetActive(false);
                    continue;
                }

                row.gameObject.SetActive(true);
                RectTransform rowTransform = (RectTransform)row.transform;
                rowTransform.anchoredPosition = new Vector2(rowTransform.anchoredPosition.x, -index * ElementSize);

                TData data = _scrollListData[index];
                row.Setup(data, actionsForItem[data]);
                SetRowCallback(index);
            }
        }

        /// <summary>
        /// Called after the row showing the item at index has been set up.
        /// </summary>
        protected virtual void SetRowCallback(int index)
        {
        }
    }
}
