// Engine stand-in: UnityEngine.Input answers what the host or a test sets through its Set* methods (the stand-in's own).
// A key or mouse button is "up" or "down" during the frame that starts after it was released or pressed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    /// <summary>A finger on the screen. A test builds one and passes it to Input.SetTouches. As in Unity, a new Touch's
    /// phase is Began: the input module takes it for a finger pressing down.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static readonly HashSet<int> _buttons = new HashSet<int>();
        private static Touch[] _touches = new Touch[0];

        // What was held during the current frame and during the frame before, to find the edges.
        private static HashSet<KeyCode> _keysThisFrame = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _keysLastFrame = new HashSet<KeyCode>();
        private static HashSet<int> _buttonsThisFrame = new HashSet<int>();
        private static HashSet<int> _buttonsLastFrame = new HashSet<int>();

        static Input()
        {
            Engine.FrameStarting += BeginFrame;
        }

        public static bool anyKey => _keys.Count > 0 || _buttons.Count > 0;

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount => _touches.Length;

        public static float GetAxis(string axisName)
        {
            // An axis never set gives 0 here, and a set value comes back with none of Unity's
            // smoothing. Unity throws an ArgumentException for an axis not set up in its Input
            // Manager.
            return axisName != null && _axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return _keys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _keysLastFrame.Contains(key) && !_keysThisFrame.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return _buttons.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _buttonsThisFrame.Contains(button) && !_buttonsLastFrame.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return _buttonsLastFrame.Contains(button) && !_buttonsThisFrame.Contains(button);
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        /// <summary>Stand-in only: the value GetAxis returns for the axis ("Horizontal", "Vertical", "Mouse ScrollWheel").</summary>
        public static void SetAxis(string name, float value)
        {
            _axes[name] = value;
        }

        /// <summary>Stand-in only: presses or releases a key. GetKey follows at once; GetKeyUp in the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                _keys.Add(key);
            }
            else
            {
                _keys.Remove(key);
            }
        }

        /// <summary>Stand-in only: presses or releases a mouse button (0 left, 1 right, 2 middle). GetMouseButton follows
        /// at once; GetMouseButtonDown and GetMouseButtonUp in the next frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed)
            {
                _buttons.Add(button);
            }
            else
            {
                _buttons.Remove(button);
            }
        }

        /// <summary>Stand-in only: the mouse position in pixels from the bottom left of the screen.</summary>
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        /// <summary>Stand-in only: the fingers on the screen now (none when called without arguments).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches == null ? new Touch[0] : touches.ToArray();
        }

        private static void BeginFrame()
        {
            _keysLastFrame = _keysThisFrame;
            _keysThisFrame = new HashSet<KeyCode>(_keys);
            _buttonsLastFrame = _buttonsThisFrame;
            _buttonsThisFrame = new HashSet<int>(_buttons);
        }
    }
}
