// Stand-in for Unity's Input (mouse, keys, touches, axes) with the KeyCode, Touch and TouchPhase types it uses.
// It is a stand-in: there is no device, the host (example, tests) sets the state through the Set*/Press*
// methods below. "Down"/"Up" flags stay true for the frame that follows the change and are cleared on
// EngineHost.LateTick. EngineHost.Reset clears all input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
            deltaPosition = Vector2.zero;
            tapCount = 1;
        }

        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static Vector3 _mousePosition;
        private static readonly bool[] MouseHeld = new bool[3];
        private static readonly bool[] MouseDown = new bool[3];
        private static readonly bool[] MouseUp = new bool[3];
        private static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> KeysToRelease = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static Touch[] _touches = new Touch[0];

        // ------------------------------------------------------------ read by the game

        public static Vector3 mousePosition { get { return _mousePosition; } }
        public static bool mousePresent { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>Characters typed this frame (set by the host with SetInputString, cleared after the frame).</summary>
        public static string inputString { get; private set; } = string.Empty;

        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetMouseButton(int button) { return Valid(button) && MouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return Valid(button) && MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return Valid(button) && MouseUp[button]; }

        public static bool GetKey(KeyCode key) { return KeysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return KeysUp.Contains(key); }

        public static float GetAxis(string axisName)
        {
            return Axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        // ------------------------------------------------------------ set by the host

        public static void SetMousePosition(Vector3 position)
        {
            _mousePosition = position;
        }

        /// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (!Valid(button) || MouseHeld[button] == pressed)
            {
                return;
            }
            MouseHeld[button] = pressed;
            if (pressed)
            {
                MouseDown[button] = true;
            }
            else
            {
                MouseUp[button] = true;
            }
        }

        /// <summary>Holds or releases a key.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                if (KeysHeld.Add(key))
                {
                    KeysDown.Add(key);
                }
            }
            else if (KeysHeld.Remove(key))
            {
                KeysUp.Add(key);
            }
        }

        /// <summary>
        /// Presses a key for one frame: GetKeyDown and GetKey are true during the next frame, GetKeyUp during the one
        /// after.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            SetKey(key, true);
            KeysToRelease.Add(key);
        }

        /// <summary>Replaces the active touches; no arguments means no finger is down.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
        }

        public static void SetAxis(string axisName, float value)
        {
            Axes[axisName] = value;
        }

        /// <summary>Text typed during the next frame (what EditorTextInput reads).</summary>
        public static void SetInputString(string text)
        {
            inputString = text ?? string.Empty;
        }

        /// <summary>Back to no input at all.</summary>
        public static void ResetState()
        {
            _mousePosition = Vector3.zero;
            Array.Clear(MouseHeld, 0, 3);
            Array.Clear(MouseDown, 0, 3);
            Array.Clear(MouseUp, 0, 3);
            KeysHeld.Clear();
            KeysDown.Clear();
            KeysUp.Clear();
            KeysToRelease.Clear();
            Axes.Clear();
            _touches = new Touch[0];
            inputString = string.Empty;
            multiTouchEnabled = true;
        }

        // ------------------------------------------------------------ frame bookkeeping

        private static bool Valid(int button)
        {
            return button >= 0 && button < 3;
        }

        internal static void Hook()
        {
            EngineHost.LateTick += EndOfFrame;
            EngineHost.Resetting += ResetState;
        }

        private static void EndOfFrame()
        {
            Array.Clear(MouseDown, 0, 3);
            Array.Clear(MouseUp, 0, 3);
            KeysDown.Clear();
            KeysUp.Clear();
            foreach (KeyCode key in KeysToRelease)
            {
                if (KeysHeld.Remove(key))
                {
                    KeysUp.Add(key);
                }
            }
            KeysToRelease.Clear();
            inputString = string.Empty;
        }
    }
}
