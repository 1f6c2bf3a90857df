// Stand-in for Unity's UnityEngine.UI Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar and InputField (not Unity): values and events without drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Graphic _targetGraphic;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }

        public Graphic targetGraphic { get { return _targetGraphic; } set { _targetGraphic = value; } }

        public Image image { get { return _targetGraphic as Image; } set { _targetGraphic = value; } }

        /// <summary>Interactable and not blocked by a parent CanvasGroup that is not interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!_interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g == null) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es != null) es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick ?? (_onClick = new ButtonClickedEvent()); } set { _onClick = value; } }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;
        [SerializeField] private ToggleGroup _group;
        [SerializeField] private Graphic _graphic;
        [SerializeField] private ToggleEvent _onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return _onValueChanged ?? (_onValueChanged = new ToggleEvent()); } set { _onValueChanged = value; } }

        public Graphic graphic { get { return _graphic; } set { _graphic = value; } }

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null) _group.UnregisterToggle(this);
                _group = value;
                if (_group != null && IsActive())
                {
                    _group.RegisterToggle(this);
                    if (_isOn) _group.NotifyToggleOn(this);
                }
            }
        }

        /// <summary>Setting a new value turns off the others of the group and invokes onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set { Set(value, true); }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && IsActive())
            {
                if (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }
            }
            if (_graphic != null) _graphic.CrossFadeAlpha(_isOn ? 1f : 0f, 0f, true);
            if (sendCallback) onValueChanged.Invoke(_isOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (_group != null) _group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (_group != null) _group.UnregisterToggle(this);
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool _allowSwitchOff;
        private List<Toggle> _toggles;

        private List<Toggle> Toggles { get { return _toggles ?? (_toggles = new List<Toggle>()); } }

        public bool allowSwitchOff { get { return _allowSwitchOff; } set { _allowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle)) Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) { Toggles.Remove(toggle); }

        /// <summary>Turns the other toggles of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in Toggles.ToArray()) if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn()
        {
            foreach (Toggle t in Toggles) if (t != null && t.isOn) return true;
            return false;
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            var on = new List<Toggle>();
            foreach (Toggle t in Toggles) if (t != null && t.isOn) on.Add(t);
            return on;
        }

        public void SetAllTogglesOff()
        {
            bool old = _allowSwitchOff;
            _allowSwitchOff = true;
            foreach (Toggle t in Toggles.ToArray()) t.isOn = false;
            _allowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;
        [SerializeField] private Direction _direction;
        [SerializeField] private RectTransform _fillRect;
        [SerializeField] private RectTransform _handleRect;
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return _onValueChanged ?? (_onValueChanged = new SliderEvent()); } set { _onValueChanged = value; } }

        public float minValue { get { return _minValue; } set { _minValue = value; Set(_value, false); } }

        public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value, false); } }

        public bool wholeNumbers { get { return _wholeNumbers; } set { _wholeNumbers = value; Set(_value, false); } }

        public Direction direction { get { return _direction; } set { _direction = value; } }

        public RectTransform fillRect { get { return _fillRect; } set { _fillRect = value; } }

        public RectTransform handleRect { get { return _handleRect; } set { _handleRect = value; } }

        /// <summary>The value, clamped to min..max (rounded for whole numbers); a change invokes onValueChanged.</summary>
        public float value
        {
            get { return _wholeNumbers ? Mathf.Round(_value) : _value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, value); }
            set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
            if (_wholeNumbers) v = Mathf.Round(v);
            if (_value == v) return;
            _value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction
        {
            LeftToRight = 0,
            RightToLeft = 1,
            BottomToTop = 2,
            TopToBottom = 3
        }

        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float _value;
        [SerializeField] private float _size = 0.2f;
        [SerializeField] private int _numberOfSteps;
        [SerializeField] private Direction _direction;
        [SerializeField] private RectTransform _handleRect;
        [SerializeField] private ScrollEvent _onValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return _onValueChanged ?? (_onValueChanged = new ScrollEvent()); } set { _onValueChanged = value; } }

        public float size { get { return _size; } set { _size = Mathf.Clamp01(value); } }

        public int numberOfSteps { get { return _numberOfSteps; } set { _numberOfSteps = value; } }

        public Direction direction { get { return _direction; } set { _direction = value; } }

        public RectTransform handleRect { get { return _handleRect; } set { _handleRect = value; } }

        /// <summary>The position in 0..1 (stepped when numberOfSteps > 1); a change invokes onValueChanged.</summary>
        public float value
        {
            get
            {
                float v = _value;
                if (_numberOfSteps > 1) v = Mathf.Round(v * (_numberOfSteps - 1)) / (_numberOfSteps - 1);
                return v;
            }
            set
            {
                float v = Mathf.Clamp01(value);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(this.value);
            }
        }
    }

    public class InputField : Selectable, ISubmitHandler
    {
        public enum ContentType
        {
            Standard = 0,
            Autocorrected = 1,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Name = 5,
            EmailAddress = 6,
            Password = 7,
            Pin = 8,
            Custom = 9
        }

        public enum LineType
        {
            SingleLine = 0,
            MultiLineSubmit = 1,
            MultiLineNewline = 2
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = "";
        [SerializeField] private int _characterLimit;
        [SerializeField] private ContentType _contentType;
        [SerializeField] private LineType _lineType;
        [SerializeField] private Text _textComponent;
        [SerializeField] private Graphic _placeholder;
        [SerializeField] private bool _readOnly;
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        private bool _focused;

        public SubmitEvent onEndEdit { get { return _onEndEdit ?? (_onEndEdit = new SubmitEvent()); } set { _onEndEdit = value; } }

        public OnChangeEvent onValueChanged { get { return _onValueChanged ?? (_onValueChanged = new OnChangeEvent()); } set { _onValueChanged = value; } }

        public int characterLimit { get { return _characterLimit; } set { _characterLimit = Mathf.Max(0, value); text = _text; } }

        public ContentType contentType { get { return _contentType; } set { _contentType = value; } }

        public LineType lineType { get { return _lineType; } set { _lineType = value; } }

        public Text textComponent { get { return _textComponent; } set { _textComponent = value; } }

        public Graphic placeholder { get { return _placeholder; } set { _placeholder = value; } }

        public bool readOnly { get { return _readOnly; } set { _readOnly = value; } }

        public bool isFocused { get { return _focused; } }

        public bool multiLine { get { return _lineType != LineType.SingleLine; } }

        /// <summary>The text, cut to characterLimit (single-line fields drop line breaks); a change invokes onValueChanged and updates the label.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                string v = (value ?? "").Replace("\0", "");
                if (_lineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\t", "");
                if (_characterLimit > 0 && v.Length > _characterLimit) v = v.Substring(0, _characterLimit);
                if (v == _text) return;
                _text = v;
                if (_textComponent != null) _textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ActivateInputField() { _focused = true; }

        /// <summary>Ends editing: the field loses focus and onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!_focused) return;
            _focused = false;
            onEndEdit.Invoke(_text);
        }

        public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }

        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
    }
}
