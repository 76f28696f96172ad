/*
 * Sizes the scroller's content for every entry at a fixed step, but gives a row only to entries
 * whose slots overlap the view. Refresh runs on every scroll and after Set or ScrollTo. It works
 * out the visible index range from the content position, hides rows outside that range into the
 * spare pool, and shows the missing indexes with rows from that pool or new copies of the
 * template. All rows share one size, taken from the template, plus Spacing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// A scroll list of many entries that shows rows only for the entries in view. Rows are copies
    /// of the first row under the scroller's content, reused as entries scroll in and out; each
    /// gets its entry as Data and hears OnShow and OnHide.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class PooledScrollPanel : MonoBehaviour
    {
        public event Action<IPooledScrollPanelItem> OnItemShow;
        public event Action<IPooledScrollPanelItem> OnItemHide;

        [Tooltip("Расстояние между строками")]
        public float Spacing;

        private ScrollRect scroller;
        private object[] entries = new object[0];
        private readonly Dictionary<int, IPooledScrollPanelItem> shown = new Dictionary<int, IPooledScrollPanelItem>();
        /// <summary>
        /// Hidden rows, reused last in, first out, before any new copy is made.
        /// </summary>
        private readonly List<IPooledScrollPanelItem> spare = new List<IPooledScrollPanelItem>();
        private IPooledScrollPanelItem template;

        public ScrollRect Scroller
        {
            get
            {
                if (scroller == null)
                {
                    scroller = GetComponent<ScrollRect>();
                    // The listener is added once, the first time the ScrollRect is fetched, so any
                    // use of Scroller hooks scrolling to Refresh.
                    scroller.onValueChanged.AddListener(_position => Refresh());
                }
                return scroller;
            }
        }

        private bool Horizontal
        {
            get { return Scroller.horizontal && !Scroller.vertical; }
        }

        public void Set(object[] _entries)
        {
            // Old rows are hidden first, so their OnHide runs while the old entries are still in
            // place.
            HideAll();
            entries = _entries ?? new object[0];
            RectTransform content = Scroller.content;
            Vector2 size = content.sizeDelta;
            // For example, 20 entries with a 40-unit row and a Spacing of 10 make the content 1000
            // long.
            float length = entries.Length * Step;
            content.sizeDelta = Horizontal ? new Vector2(length, size.y) : new Vector2(size.x, length);
            content.anchoredPosition = Vector2.zero;
            Refresh();
        }

        public void Clear()
        {
            Set(null);
        }

        /// <summary>
        /// Scrolls so that the entry is the first one in view, or as close as the list allows.
        /// </summary>
        public void ScrollTo(int _index)
        {
            RectTransform content = Scroller.content;
            // hidden is how far the content can move. With 10 entries, a Step of 50 and a 200-long
            // view it is 300, so ScrollTo(8) asks for 400 and stops at 300.
            float hidden = Mathf.Max(0f, entries.Length * Step - ViewLength);
            float offset = Mathf.Clamp(_index * Step, 0f, hidden);
            // The content moves left (negative x) to reveal later entries in a horizontal list and
            // up (positive y) in a vertical one, matching where Show places the rows.
            content.anchoredPosition = Horizontal ? new Vector2(-offset, 0f) : new Vector2(0f, offset);
            Refresh();
        }

        /// <summary>
        /// The row showing the first entry that matches, or null when no such entry is in view.
        /// </summary>
        public object Find(Predicate<object> _match)
        {
            foreach (KeyValuePair<int, IPooledScrollPanelItem> pair in shown)
            {
                // The keys are indexes of entries that have a row, so only entries in view can
                // match.
                if (_match(entries[pair.Key])) return pair.Value;
            }
            return null;
        }

        private float Step
        {
            get
            {
                var rect = Template != null ? Template.transform as RectTransform : null;
                // Falls back to 100 while there is no template. The floor of 1 keeps the divisions
                // in Refresh away from zero.
                float size = rect == null ? 100f : (Horizontal ? rect.sizeDelta.x : rect.sizeDelta.y);
                return Mathf.Max(1f, size + Spacing);
            }
        }

        private float ViewLength
        {
            get
            {
                RectTransform view = Scroller.viewport != null ? Scroller.viewport : (RectTransform)Scroller.transform;
                return Horizontal ? view.rect.width : view.rect.height;
            }
        }

        private IPooledScrollPanelItem Template
        {
            get
            {
                // The template is the first child of the content. It is switched off and only ever
                // copied, and it is looked up again if it was destroyed.
                if (template == null || template.gameObject == null)
                {
                    RectTransform content = Scroller.content;
                    template = content.childCount > 0 ? content.GetChild(0).GetComponent<IPooledScrollPanelItem>() : null;
                    if (template != null) template.gameObject.SetActive(false);
                }
                return template;
            }
        }

        private void Refresh()
        {
            Vector2 position = Scroller.content.anchoredPosition;
            float offset = Horizontal ? -position.x : position.y;
            // Worked case: a Step of 50, an offset of 120 and a 200-long view give first = 2 and
            // last = ceil(320 / 50) - 1 = 6. last is also capped at the final entry, so an empty
            // list shows nothing.
            int first = Mathf.Max(0, Mathf.FloorToInt(offset / Step));
            int last = Mathf.Min(entries.Length - 1, Mathf.CeilToInt((offset + ViewLength) / Step) - 1);

            // The keys are copied because Hide removes from the dictionary, which cannot change
            // while it is being enumerated.
            foreach (int index in new List<int>(shown.Keys))
            {
                if (index < first || index > last) Hide(index);
            }
            for (int i = first; i <= last; i++)
            {
                if (!shown.ContainsKey(i)) Show(i);
            }
        }

        private void Show(int _index)
        {
            IPooledScrollPanelItem item = TakeRow();
            // With no template and no spare row, the index stays unshown and the next Refresh
            // tries it again.
            if (item == null) return;
            shown[_index] = item;
            // Named by the entry it shows, so that each row can be told apart by its path.
            item.gameObject.name = Template.gameObject.name + _index;
            var rect = (RectTransform)item.transform;
            // Rows stack downward from the content origin in a vertical list and rightward in a
            // horizontal one.
            rect.anchoredPosition = Horizontal ? new Vector2(_index * Step, 0f) : new Vector2(0f, -_index * Step);
            item.gameObject.SetActive(true);
            item.Data = entries[_index];
            item.OnShow();
            if (OnItemShow != null) OnItemShow(item);
        }

        private void Hide(int _index)
        {
            IPooledScrollPanelItem item = shown[_index];
            shown.Remove(_index);
            item.OnHide();
            if (OnItemHide != null) OnItemHide(item);
            item.gameObject.SetActive(false);
            spare.Add(item);
        }

        private void HideAll()
        {
            foreach (int index in new List<int>(shown.Keys)) Hide(index);
        }

        private IPooledScrollPanelItem TakeRow()
        {
            if (spare.Count > 0)
            {
                IPooledScrollPanelItem row = spare[spare.Count - 1];
                spare.RemoveAt(spare.Count - 1);
                return row;
            }
            if (Template == null) return null;
            GameObject copy = Instantiate(Template.gameObject, Scroller.content, false);
            copy.name = Template.gameObject.name;
            return copy.GetComponent<IPooledScrollPanelItem>();
        }
    }
}
