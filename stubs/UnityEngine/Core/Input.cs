// Stand-in for the Unity engine (UnityEngine.Input, Touch, TouchPhase, KeyCode, Gyroscope, Event, EventType,
// GUIUtility, GUI): input is what the player or a test sets (SetTouches, SetKey, SetMouse), taken at the start of
// each frame. A touch set once carries on: Began / Moved become Stationary on later frames, Ended / Canceled
// touches are gone the frame after. GUI draws nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27, Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        PageUp = 280, PageDown = 281, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _Keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> _FrameKeys = new HashSet<KeyCode>(), _PreviousKeys = new HashSet<KeyCode>();
        static Touch[] _Touches = new Touch[0], _SetTouches;
        static Vector3 _Mouse, _FrameMouse;
        static bool _Button, _FrameButton;

        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        public static void SetTouches(params Touch[] aTouches) { _SetTouches = (Touch[])aTouches.Clone(); }
        public static void SetKey(KeyCode aKey, bool aDown) { if (aDown) _Keys.Add(aKey); else _Keys.Remove(aKey); }
        public static void SetMouse(Vector3 aPosition, bool aButton0) { _Mouse = aPosition; _Button = aButton0; }

        public static int touchCount { get { return _Touches.Length; } }
        public static Touch GetTouch(int index) { return _Touches[index]; }

        public static bool GetKey(KeyCode key) { return _FrameKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _FrameKeys.Contains(key) && !_PreviousKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !_FrameKeys.Contains(key) && _PreviousKeys.Contains(key); }
        // The characters of the printable keys that went down this frame.
        public static string inputString
        {
            get { return new string(_FrameKeys.Where(k => GetKeyDown(k) && (int)k >= 32 && (int)k < 127).Select(k => (char)k).ToArray()); }
        }

        public static Vector3 mousePosition { get { return _FrameMouse; } }
        /// <summary>
        /// Only button 0 is read here, so any other button number gives false; Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && _FrameButton; }

        internal static void NewFrame()
        {
            _PreviousKeys = _FrameKeys;
            _FrameKeys = new HashSet<KeyCode>(_Keys);
            _FrameButton = _Button;
            _FrameMouse = _Mouse;
            if (_SetTouches != null) {
                _Touches = _SetTouches;
                _SetTouches = null;
            } else {
                _Touches = _Touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    .Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary })
                    .ToArray();
            }
        }

        internal static void Reset()
        {
            _Keys.Clear();
            _FrameKeys = new HashSet<KeyCode>();
            _PreviousKeys = new HashSet<KeyCode>();
            _Touches = new Touch[0];
            _SetTouches = null;
            _Mouse = _FrameMouse = Vector3.zero;
            _Button = _FrameButton = false;
            gyro = new Gyroscope();
        }
    }

    public enum EventType { Repaint = 7, Layout = 8 }

    // Event.current is set only while OnGUI runs, as in Unity.
    public class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
    }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
    }

    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
