// Engine stand-in: the uGUI controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup, Slider and Dropdown keep
// their values. A pointer click (from the input module) on an active, interactable Button invokes onClick, and on a
// Toggle flips isOn (a toggle joins the group its inspector sets when enabled; one of a group that is on stays on, as
// with Unity's allowSwitchOff false); a pointer down or a drag on an active, interactable Slider sets it to where the
// pointer lies across its rect, left to right (Unity measures across its fill's or handle's container, which are art
// here); a tap on a Dropdown shows its options, an item each, and a tap on one chooses it; setting Toggle.isOn,
// Slider.value or Dropdown.value to a new value invokes onValueChanged, as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool _interactable = true;

        [SerializeField]
        private Graphic _targetGraphic;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return _targetGraphic; }
            set { _targetGraphic = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField]
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                _onClick.Invoke();
            }
        }

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        private bool _isOn = true;

        /// <summary>The group set in the inspector, which the toggle joins when it is enabled.</summary>
        [SerializeField]
        private ToggleGroup _group;

        /// <summary>The group the toggle was registered with (ToggleGroup.RegisterToggle).</summary>
        internal ToggleGroup Group;

        /// <summary>A new value invokes onValueChanged; turning on a toggle of a group first turns the others off.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }

                _isOn = value;
                if (value && Group != null && isActiveAndEnabled)
                {
                    Group.NotifyToggleOn(this);
                }

                onValueChanged.Invoke(value);
            }
        }

        private void OnEnable()
        {
            if (_group != null)
            {
                _group.RegisterToggle(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable && !(_isOn && Group != null))
            {
                isOn = !_isOn;
            }
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private List<Toggle> _toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            if (toggle == null)
            {
                return;
            }

            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }

            toggle.Group = this;
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in _toggles.ToArray())
            {
                if (other != null && !ReferenceEquals(other, toggle))
                {
                    other.isOn = false;
                }
            }
        }
    }

    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [SerializeField]
        private SliderEvent _onValueChanged = new SliderEvent();

        [SerializeField]
        private float _minValue;

        [SerializeField]
        private float _maxValue = 1f;

        [SerializeField]
        private float _value;

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        /// <summary>A new bound clamps the value again, as in Unity.</summary>
        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                Set(_value);
            }
        }

        /// <summary>Kept between minValue and maxValue (0..1 by default); a new value invokes onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set { Set(value); }
        }

        /// <summary>The value as a fraction of the range from minValue to maxValue (0 when they are equal).</summary>
        public float normalizedValue
        {
            get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, _value); }
            set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            UpdateDrag(eventData);
        }

        private void UpdateDrag(PointerEventData eventData)
        {
            var rect = ((RectTransform)transform).rect;
            if (!isActiveAndEnabled || !interactable || rect.width <= 0f)
            {
                return;
            }

            var local = transform.InverseTransformPoint(eventData.position);
            normalizedValue = Mathf.Clamp01((local.x - rect.x) / rect.width);
        }

        private void Set(float input)
        {
            var clamped = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == clamped)
            {
                return;
            }

            _value = clamped;
            _onValueChanged.Invoke(clamped);
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [SerializeField]
        private List<OptionData> _options = new List<OptionData>();

        /// <summary>The list of options a tap showed, until one is chosen.</summary>
        [NonSerialized]
        private GameObject _list;

        [SerializeField]
        private DropdownEvent _onValueChanged = new DropdownEvent();

        [SerializeField]
        private int _value;

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value; }
        }

        public DropdownEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        /// <summary>An index into options; a new value invokes onValueChanged. Ignored while there is no option.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (_options == null || _options.Count == 0)
                {
                    return;
                }

                var clamped = Mathf.Clamp(value, 0, _options.Count - 1);
                if (_value == clamped)
                {
                    return;
                }

                _value = clamped;
                _onValueChanged.Invoke(clamped);
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            _options.AddRange(options);
        }

        /// <summary>Nothing is shown.</summary>
        public void RefreshShownValue()
        {
        }

        /// <summary>A tap shows the options, or hides them when they are shown.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return;
            }

            if (_list != null)
            {
                Hide();
                return;
            }

            Show();
        }

        /// <summary>As Unity's Dropdown does from its template: on a canvas over the others, an item an option, each of the
        /// dropdown's size, stacked down from under it (up from over it where the screen would end); a tap on an item
        /// chooses that option and hides the list.</summary>
        public void Show()
        {
            var corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            var size = (Vector2)(corners[2] - corners[0]);
            var down = corners[0].y - _options.Count * size.y >= 0f;
            _list = new GameObject("Dropdown List", true, false);
            _list.AddComponent<Canvas>().sortingOrder = 30000;
            for (var i = 0; i < _options.Count; i++)
            {
                var item = new GameObject("Item " + i, true, false);
                var rect = (RectTransform)item.transform;
                rect.SetParent(_list.transform, false);
                rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.zero;
                rect.sizeDelta = size;
                rect.anchoredPosition = new Vector2(corners[0].x, down ? corners[0].y - (i + 1) * size.y : corners[1].y + i * size.y);
                item.AddComponent<Image>();
                var option = i;
                item.AddComponent<DropdownItem>().Choose = () =>
                {
                    value = option;
                    Hide();
                };
            }
        }

        public void Hide()
        {
            if (_list != null)
            {
                Destroy(_list);
                _list = null;
            }
        }

        /// <summary>An item of the list: a tap chooses its option and hides the list.</summary>
        private sealed class DropdownItem : MonoBehaviour, IPointerClickHandler
        {
            public Action Choose;

            public void OnPointerClick(PointerEventData eventData)
            {
                Choose();
            }
        }

        [Serializable]
        public class OptionData
        {
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }
    }
}
