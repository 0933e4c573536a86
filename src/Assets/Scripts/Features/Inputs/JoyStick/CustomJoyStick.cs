/*
 * Drives two named virtual axes from an on-screen joystick. Awake puts the stick and base at the
 * preset's start position, creates the axes and stores them in CustomAxis.AllAxis under their
 * names, replacing any earlier entries. Pressing moves both graphics to the touch point. Dragging
 * moves the stick around the base within a radius and writes the offset to the axes, scaled to the
 * range -1 to 1. Releasing, disabling or losing every touch puts both graphics back and zeroes the
 * axes.
 */
using Core.Settings;
using SimpleUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomInput
{
    public class CustomJoyStick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField]
        private JoystickPreset[] _joystickType;
        /// <summary>
        /// Index into _joystickType, which every handler uses, so it must stay in range.
        /// </summary>
        private int _actualType;

        [SerializeField] private RectTransform _joystickBase;
        [SerializeField] private RectTransform _stick;
        [SerializeField] private string _vertAxisName;
        [SerializeField] private string _horAxisName;
        [SerializeField] private float _movementRange = 80f;

        private Camera _currentEventCamera;

        private CustomAxis _vertAxis;
        private CustomAxis _horAxis;

        private bool _isPressed;

        /// <summary>
        /// Индексы пресетов в _joystickType.
        /// </summary>
        public enum JoystickType
        {
            Default = 0,
            ForCreationMode = 1
        }

        public enum ChildStickForceSpeedType
        {
            Regulated = 0,
            Constant = 1
        }

        public void SetNewType(System.Enum type)
        {
            // The enum's integer value is the preset index, so ForCreationMode selects the second
            // preset.
            SetNewType(System.Convert.ToInt32(type));
        }

        public void SetNewType(int type)
        {
            _actualType = type;
            // Rerunning Awake replaces the axis objects this joystick writes to and registers them
            // again.
            Awake();

        }
        void Awake()
        {

            _stick.localPosition = _joystickType[_actualType].StartPos;
            _joystickBase.localPosition = _joystickType[_actualType].StartPos;
            _vertAxis = new CustomAxis(_vertAxisName);
            _horAxis = new CustomAxis(_horAxisName);
            CustomAxis.AllAxis[_vertAxisName] = _vertAxis;
            CustomAxis.AllAxis[_horAxisName] = _horAxis;
            // A preset that hides on release starts hidden.
            Show(!_joystickType[_actualType].HideOnRelease);
        }
        
        void OnDisable()
        {
            ForceUp();
        }
        private void Show(bool state)
        {
            _joystickBase.gameObject.SetActive(state);
            _stick.gameObject.SetActive(state);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _currentEventCamera = eventData.pressEventCamera;
            // This starting value is overwritten by the out parameter.
            Vector3 localPosition = _joystickType[_actualType].StartPos;
            // Converts the press point to world space on the stick's plane, so the joystick
            // appears under the finger.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_stick, eventData.position,
                _currentEventCamera,
                out localPosition);
            _stick.position = localPosition;
            _joystickBase.position = localPosition;
            if (_joystickType[_actualType].HideOnRelease)
            {
                Show(true);
            }

            _isPressed = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _currentEventCamera = eventData.pressEventCamera;
            Vector3 localPosition = _joystickType[_actualType].StartPos;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_stick, eventData.position,
                _currentEventCamera,
                out localPosition);
            // The radius limit is _movementRange times the canvas scale factor, so the range stays
            // the same in canvas units at any screen scale.
            var deltaPosition = localPosition - _joystickBase.position;
            var magnitude = deltaPosition.magnitude;
            var normalDelta = deltaPosition.normalized;
            float scale = SimpleUI.SimpleUI.Instance.GetCanvas().scaleFactor;
            magnitude = Mathf.Clamp(magnitude, 0, _movementRange * scale);
            _stick.position = (_joystickBase.position) + normalDelta * magnitude;
            Vector3 deltaMagnitude = _stick.position - _joystickBase.position ;

            // Example: with range 80 and scale 2, a stick 40 right and 30 up of the base has
            // length 50, which is under 160, giving horizontal 40/160 = 0.25 and vertical 30/160 =
            // 0.1875; a drag 200 to the right clamps to 160 and gives 1.
            _vertAxis.Value = Mathf.Clamp(deltaMagnitude.y * (1 / (_movementRange * scale)), -1, 1);
            _horAxis.Value = Mathf.Clamp(deltaMagnitude.x * (1 / (_movementRange * scale)), -1, 1);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ForceUp();
        }

        void Update()
        {
            if (_isPressed)
            {
                // Covers touches that end without a pointer-up reaching this component.
                if (Input.touchCount == 0)
                {
                    ForceUp();
                    _isPressed = false;
                }
            }
        }

        private void ForceUp()
        {
            // Uses localPosition, while the press and drag handlers set world position.
            _joystickBase.localPosition = _joystickType[_actualType].StartPos;
            _stick.localPosition = _joystickType[_actualType].StartPos;
            _vertAxis.Value = 0;
            _horAxis.Value = 0;
            if (_joystickType[_actualType].HideOnRelease)
            {
                Show(false);
            }
        }

        [System.Serializable]
        private class JoystickPreset
        {
            public string Name;
            public bool HideOnRelease;
            public Vector3 StartPos;
        }
    }   
}
