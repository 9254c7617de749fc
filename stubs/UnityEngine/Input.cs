// Stand-in for the Unity engine's Input, Screen and TouchScreenKeyboard, fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        A = 97,
        G = 103,
        S = 115
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
        private static readonly HashSet<int> _buttons = new HashSet<int>();
        private static readonly HashSet<int> _buttonsDown = new HashSet<int>();
        private static Touch[] _touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _keysUp.Contains(key); }
        public static bool GetMouseButton(int button) { return _buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return _buttonsDown.Contains(button); }

        public static int touchCount { get { return _touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        // Host side: a change shows as a down or up edge during the next frame.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down ? _keys.Add(key) : _keys.Remove(key))
            {
                (down ? _keysDown : _keysUp).Add(key);
            }
        }

        public static void SetMouseButton(int button, bool down)
        {
            if ((down ? _buttons.Add(button) : _buttons.Remove(button)) && down)
            {
                _buttonsDown.Add(button);
            }
        }

        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _keysUp.Clear();
            _buttonsDown.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            _keys.Clear();
            _buttons.Clear();
            _touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        private static int _width = 1280;
        private static int _height = 720;

        public static int width
        {
            get { return _width; }
            set { _width = value; }
        }

        public static int height
        {
            get { return _height; }
            set { _height = value; }
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default
    }

    public class TouchScreenKeyboard
    {
        // Host side: the keyboard opened last, which the host types into and finishes.
        public static TouchScreenKeyboard current { get; internal set; }

        public string text { get; set; }
        public bool done { get; private set; }
        public bool wasCanceled { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection,
            bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            current = new TouchScreenKeyboard();
            current.text = text;
            return current;
        }

        public void Finish()
        {
            done = true;
        }
    }
}
