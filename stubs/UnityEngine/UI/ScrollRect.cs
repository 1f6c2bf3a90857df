// Stand-in for Unity's UnityEngine.UI ScrollRect (not Unity): keeps its normalized position and velocity; content is not laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
            Clamped = 2
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform _content;
        [SerializeField] private RectTransform _viewport;
        [SerializeField] private bool _horizontal = true;
        [SerializeField] private bool _vertical = true;
        [SerializeField] private MovementType _movementType = MovementType.Elastic;
        [SerializeField] private bool _inertia = true;
        [SerializeField] private float _decelerationRate = 0.135f;
        [SerializeField] private float _scrollSensitivity = 1f;
        [SerializeField] private Scrollbar _horizontalScrollbar;
        [SerializeField] private Scrollbar _verticalScrollbar;
        [SerializeField] private Vector2 _normalizedPosition = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent _onValueChanged = new ScrollRectEvent();
        private Vector2 _velocity;

        public RectTransform content { get { return _content; } set { _content = value; } }

        public RectTransform viewport { get { return _viewport; } set { _viewport = value; } }

        public bool horizontal { get { return _horizontal; } set { _horizontal = value; } }

        public bool vertical { get { return _vertical; } set { _vertical = value; } }

        public MovementType movementType { get { return _movementType; } set { _movementType = value; } }

        public bool inertia { get { return _inertia; } set { _inertia = value; } }

        public float decelerationRate { get { return _decelerationRate; } set { _decelerationRate = value; } }

        public float scrollSensitivity { get { return _scrollSensitivity; } set { _scrollSensitivity = value; } }

        public Scrollbar horizontalScrollbar { get { return _horizontalScrollbar; } set { _horizontalScrollbar = value; } }

        public Scrollbar verticalScrollbar { get { return _verticalScrollbar; } set { _verticalScrollbar = value; } }

        public ScrollRectEvent onValueChanged { get { return _onValueChanged ?? (_onValueChanged = new ScrollRectEvent()); } set { _onValueChanged = value; } }

        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }

        /// <summary>Scroll position: 0 is left/bottom, 1 right/top; a change invokes onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set
            {
                if (_normalizedPosition == value) return;
                _normalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return _normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, _normalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
        }

        public void StopMovement() { _velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData) { }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void OnScroll(PointerEventData data) { }
    }
}
