// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions.TextPic, HorizontalScrollSnap, VRInputModule): the text, paging and pointer hooks the game uses.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    // Inline icons in the text ("#coin") would be drawn as images; only the text is kept.
    public class TextPic : Text
    {
    }

    public class ScrollSnapBase : MonoBehaviour
    {
        public class SelectionPageChangedEvent : UnityEvent<int> { }
        public class SelectionChangeEndEvent : UnityEvent<int> { }

        internal int _currentPage;
        internal int _previousPage;
        internal bool _lerp;

        public int StartingScreen = 0;
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        // The pages are the children of the scroll rect's content.
        protected RectTransform screensContainer
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                return scroll != null ? scroll.content : null;
            }
        }

        protected int screenCount { get { return screensContainer != null ? screensContainer.childCount : 0; } }

        public int CurrentPage
        {
            get { return _currentPage; }
            internal set
            {
                if ((value != _currentPage && value >= 0 && value < screenCount) || (value == 0 && screenCount == 0))
                {
                    _previousPage = _currentPage;
                    _currentPage = value;
                    if (!_lerp)
                        ScreenChange();
                }
            }
        }

        internal void ScreenChange() { OnSelectionPageChangedEvent.Invoke(_currentPage); }

        internal void EndScreenChange() { OnSelectionChangeEndEvent.Invoke(_currentPage); }

        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= screenCount)
                return;
            _lerp = true;
            CurrentPage = screenIndex;
            ScreenChange();
        }
    }

    // Pages lie side by side, each one viewport wide; changing page slides the content there.
    public class HorizontalScrollSnap : ScrollSnapBase
    {
        float PageWidth
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                RectTransform view = scroll != null && scroll.viewport != null ? scroll.viewport : (RectTransform)transform;
                return view.rect.width;
            }
        }

        void Start()
        {
            _currentPage = StartingScreen;
            if (screensContainer != null)
                screensContainer.anchoredPosition = new Vector2(-_currentPage * PageWidth, screensContainer.anchoredPosition.y);
        }

        /// <summary>
        /// Only slides to a page set through GoToScreen; the extension itself also snaps to the
        /// nearest page after a drag, which this stub has no handlers for.
        /// </summary>
        void Update()
        {
            if (!_lerp || screensContainer == null)
                return;
            Vector2 target = new Vector2(-_currentPage * PageWidth, screensContainer.anchoredPosition.y);
            screensContainer.anchoredPosition = Vector2.Lerp(screensContainer.anchoredPosition, target, 7.5f * Time.deltaTime);
            if (Vector2.Distance(screensContainer.anchoredPosition, target) < 0.25f)
            {
                screensContainer.anchoredPosition = target;
                _lerp = false;
                EndScreenChange();
            }
        }
    }

    // Sends the VR cursor's pointer events to the object it touches.
    public class VRInputModule : MonoBehaviour
    {
        public static GameObject targetObject;
        public static Vector3 cursorPosition;

        static BaseEventData NewEventData() { return new PointerEventData(EventSystem.current); }

        public static void PointerSubmit(GameObject obj)
        {
            targetObject = obj;
            foreach (ISubmitHandler handler in obj.GetComponents<ISubmitHandler>())
                handler.OnSubmit(NewEventData());
        }

        public static void PointerExit(GameObject obj)
        {
            foreach (IPointerExitHandler handler in obj.GetComponents<IPointerExitHandler>())
                handler.OnPointerExit((PointerEventData)NewEventData());
        }

        public static void PointerEnter(GameObject obj)
        {
            targetObject = obj;
            foreach (IPointerEnterHandler handler in obj.GetComponents<IPointerEnterHandler>())
                handler.OnPointerEnter((PointerEventData)NewEventData());
        }
    }
}
