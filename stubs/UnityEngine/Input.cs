// Stand-in for the engine's Input: the player sets the pointer, touches and keys between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static bool touchSupported = true;
        public static bool multiTouchEnabled = true;
        public static int touchCount { get { return touches.Count; } }
        public static Touch[] touchesArray { get { return touches.ToArray(); } }
        /// <summary>
        /// Only mouse button 0 counts here; Unity's anyKey and anyKeyDown are also true for a held
        /// or pressed right or middle mouse button.
        /// </summary>
        public static bool anyKey { get { return held.Count > 0 || mouseHeld[0]; } }
        public static bool anyKeyDown { get { return down.Count > 0 || mouseDown[0]; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        /// <summary>
        /// Always 0 in this stub, whatever the axis name; Unity returns the axis's current value
        /// from its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }

        /// <summary>The player: a key pressed for one frame.</summary>
        public static void PressKey(KeyCode key) { held.Add(key); down.Add(key); }

        /// <summary>The player: the pointer goes down at a point (touch and mouse button 0).</summary>
        public static void PointerDown(Vector2 p)
        {
            mousePosition = p; mouseHeld[0] = true; mouseDown[0] = true;
            touches.Clear();
            // tapCount is always 1 and fingerId always 0 in this stub; Unity counts quick repeated
            // taps on the same spot.
            touches.Add(new Touch { position = p, phase = TouchPhase.Began, tapCount = 1 });
        }

        /// <summary>The player: the pointer moves.</summary>
        public static void PointerMove(Vector2 p)
        {
            Vector2 delta = p - (Vector2)mousePosition;
            mousePosition = p;
            if (touches.Count > 0) touches[0] = new Touch { position = p, deltaPosition = delta, phase = TouchPhase.Moved, tapCount = 1 };
        }

        /// <summary>The player: the pointer is released.</summary>
        public static void PointerUp()
        {
            mouseHeld[0] = false; mouseUp[0] = true;
            if (touches.Count > 0) touches[0] = new Touch { position = touches[0].position, phase = TouchPhase.Ended, tapCount = 1 };
        }

        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); touches.Clear();
            for (int i = 0; i < 3; i++) { mouseHeld[i] = false; mouseDown[i] = false; mouseUp[i] = false; }
        }

        /// <summary>Called after each frame: one-frame states end.</summary>
        public static void EndFrame()
        {
            foreach (var k in down) held.Remove(k);
            down.Clear(); up.Clear();
            for (int i = 0; i < 3; i++) { mouseDown[i] = false; mouseUp[i] = false; }
            for (int i = touches.Count - 1; i >= 0; i--)
            {
                if (touches[i].phase == TouchPhase.Ended) touches.RemoveAt(i);
                else touches[i] = new Touch { position = touches[i].position, phase = TouchPhase.Stationary, tapCount = 1 };
            }
        }
    }
}
