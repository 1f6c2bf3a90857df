// Stand-in for Unity's UnityEngine.UI ScrollRect (not Unity): keeps its normalized position and velocity; content is not laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private Vector2 _normalizedPosition = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent _onValueChanged = new ScrollRectEvent();

        public ScrollRectEvent onValueChanged { get { return _onValueChanged ?? (_onValueChanged = new ScrollRectEvent()); } set { _onValueChanged = value; } }

        /// <summary>Scroll position: 0 is left/bottom, 1 right/top; a change invokes onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set
            {
                if (_normalizedPosition == value) return;
                _normalizedPosition = value;
                // Invoked at once here; Unity raises onValueChanged in LateUpdate, after the
                // content has moved.
                onValueChanged.Invoke(value);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData) { }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
