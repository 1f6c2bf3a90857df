// Stand-in for Unity's UnityEngine.UI Selectable, Button, Toggle, ToggleGroup and InputField (not Unity): values and events without drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }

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
                    // The others are switched off through isOn, so their onValueChanged always
                    // runs; Unity's NotifyToggleOn takes sendCallback and switches them off
                    // silently when it is false.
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
            // Does not check that the toggle belongs to the group; Unity's throws an
            // ArgumentException when it does not.
            foreach (Toggle t in Toggles.ToArray()) if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn()
        {
            foreach (Toggle t in Toggles) if (t != null && t.isOn) return true;
            return false;
        }
    }

    public class InputField : Selectable, ISubmitHandler
    {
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
        [SerializeField] private LineType _lineType;
        [SerializeField] private Text _textComponent;
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        private bool _focused;

        public SubmitEvent onEndEdit { get { return _onEndEdit ?? (_onEndEdit = new SubmitEvent()); } set { _onEndEdit = value; } }

        public OnChangeEvent onValueChanged { get { return _onValueChanged ?? (_onValueChanged = new OnChangeEvent()); } set { _onValueChanged = value; } }

        public int characterLimit { get { return _characterLimit; } set { _characterLimit = Mathf.Max(0, value); text = _text; } }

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

        /// <summary>
        /// Focus is taken at once here; Unity's InputField only activates in its next LateUpdate.
        /// </summary>
        public void ActivateInputField() { _focused = true; }

        /// <summary>Ends editing: the field loses focus and onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!_focused) return;
            _focused = false;
            onEndEdit.Invoke(_text);
        }

        /// <summary>
        /// Here submit ends editing; Unity's OnSubmit instead starts editing when the field is not
        /// focused.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData) { DeactivateInputField(); }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }

        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
    }
}
