// Stand-in for the Unity engine (UnityEngine.Input, Touch, KeyCode): input injected by the host, one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Host API: Simulate* queue input for the next Engine.Step (SimulateTap and SimulateKeyPress also for the one after).
    // Touches also drive mouse button 0 and mousePosition, as on a phone. KeyCode.Escape is the Android back key.
    public static class Input
    {
        class Frame
        {
            public readonly List<Touch> touches = new List<Touch>();
            public readonly List<KeyCode> up = new List<KeyCode>();
        }

        static readonly List<Frame> s_Queue = new List<Frame>();
        static Frame s_Current = new Frame();
        static Vector3 s_MousePosition;

        static Frame Upcoming(int index)
        {
            while (s_Queue.Count <= index) s_Queue.Add(new Frame());
            return s_Queue[index];
        }

        public static void SimulateTouch(Vector2 position, TouchPhase phase, int fingerId = 0)
        {
            // tapCount is fixed at 1 here and in SimulateTap. Unity raises it for quick repeated
            // taps at the same spot.
            Upcoming(0).touches.Add(new Touch { fingerId = fingerId, position = position, phase = phase, tapCount = 1 });
        }

        public static void SimulateTap(Vector2 position)
        {
            Upcoming(0).touches.Add(new Touch { position = position, phase = TouchPhase.Began, tapCount = 1 });
            Upcoming(1).touches.Add(new Touch { position = position, phase = TouchPhase.Ended, tapCount = 1 });
        }

        public static void SimulateKeyUp(KeyCode key) { Upcoming(0).up.Add(key); }

        public static void SimulateKeyPress(KeyCode key)
        {
            Upcoming(1).up.Add(key);
        }

        internal static void Reset()
        {
            s_Queue.Clear();
            s_Current = new Frame();
            s_MousePosition = new Vector3(0f, 0f, 0f);
        }

        internal static void NextFrame()
        {
            if (s_Queue.Count > 0)
            {
                s_Current = s_Queue[0];
                s_Queue.RemoveAt(0);
            }
            else s_Current = new Frame();
            if (s_Current.touches.Count > 0)
            {
                Vector2 p = s_Current.touches[0].position;
                s_MousePosition = new Vector3(p.x, p.y, 0f);
            }
        }

        public static int touchCount { get { return s_Current.touches.Count; } }
        public static Touch[] touches { get { return s_Current.touches.ToArray(); } }
        public static Touch GetTouch(int index) { return s_Current.touches[index]; }
        public static Vector3 mousePosition { get { return s_MousePosition; } }

        static bool FirstTouchIs(params TouchPhase[] phases)
        {
            return s_Current.touches.Count > 0 && System.Array.IndexOf(phases, s_Current.touches[0].phase) >= 0;
        }

        /// <summary>
        /// In this stub only button 0 ever reports a press, and only from the first touch's phase.
        /// Unity also reads a real mouse and buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && FirstTouchIs(TouchPhase.Began); }
        public static bool GetMouseButton(int button) { return button == 0 && FirstTouchIs(TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && FirstTouchIs(TouchPhase.Ended, TouchPhase.Canceled); }

        public static bool GetKeyUp(KeyCode key) { return s_Current.up.Contains(key); }
    }
}
