// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions) ScrollSnap and HorizontalScrollSnap: a page index over the children of the ScrollRect's content.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public partial class ScrollSnap : MonoBehaviour
    {
        public delegate void PageSnapChange(int page);
        public event PageSnapChange onPageChange;

        public ScrollRect _scroll_rect;
        int _currentPage;

        int Pages
        {
            get
            {
                if (_scroll_rect == null) _scroll_rect = GetComponent<ScrollRect>();
                return _scroll_rect != null && _scroll_rect.content != null ? _scroll_rect.content.childCount : 0;
            }
        }

        public int CurrentPage() => _currentPage;

        /// <summary>
        /// Only the page index is stored here. Unlike the plugin, the content is never scrolled or
        /// lerped to the chosen page.
        /// </summary>
        public void ChangePage(int page)
        {
            if (page < 0 || page >= Pages) return;
            _currentPage = page;
            onPageChange?.Invoke(page);
        }

        public void NextScreen() => ChangePage(_currentPage + 1);
    }

    [RequireComponent(typeof(ScrollRect))]
    public partial class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable] public partial class SelectionPageChangedEvent : UnityEvent<int> { }

        [SerializeField] SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public SelectionPageChangedEvent OnSelectionPageChangedEvent { get => m_OnSelectionPageChangedEvent ??= new SelectionPageChangedEvent(); set => m_OnSelectionPageChangedEvent = value; }

        int _currentPage;

        int Pages
        {
            get
            {
                var rect = GetComponent<ScrollRect>();
                return rect != null && rect.content != null ? rect.content.childCount : 0;
            }
        }

        /// <summary>
        /// As in ScrollSnap, only the index changes and the content never moves.
        /// </summary>
        void GoTo(int page)
        {
            if (page < 0 || page >= Pages) return;
            _currentPage = page;
            OnSelectionPageChangedEvent.Invoke(page);
        }

        public void NextScreen() => GoTo(_currentPage + 1);
        public void PreviousScreen() => GoTo(_currentPage - 1);
    }
}
