// Stand-in for the Unity engine (UnityEngine): Input, keys, touches, the mouse and the gyroscope, fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    // Unity's numbers for the keys the host may press (the Player's `key NAME` names one).
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
        public float deltaTime { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    // No sensor here: gravity is what the host sets.
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 gravity { get; set; }
    }

    // What the host queues between frames takes effect when Engine starts the next frame (BeginFrame):
    // a queued key is down and held during that frame and comes up in the frame after; queued touches
    // are that frame's touches; a queued mouse button change is that frame's down/up. Fingers the host
    // holds give a touch each frame: Began, then Moved or Stationary, Ended in the frame after they lift.
    public static class Input
    {
        private static readonly object s_sync = new object();
        private static readonly List<KeyCode> s_queuedKeys = new List<KeyCode>();
        private static readonly List<Touch> s_queuedTouches = new List<Touch>();
        private static readonly List<KeyValuePair<int, bool>> s_queuedButtons = new List<KeyValuePair<int, bool>>();
        private static readonly Dictionary<string, float> s_queuedAxes = new Dictionary<string, float>();
        private static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static Touch[] s_touches = new Touch[0];
        private static Vector2[] s_fingers = new Vector2[0];
        private static Touch[] s_fingerTouches = new Touch[0];
        private static readonly bool[] s_button = new bool[3];
        private static readonly bool[] s_buttonDown = new bool[3];
        private static Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static readonly Gyroscope s_gyro = new Gyroscope();

        // The setter is the stand-in's own: the host moves the mouse.
        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static bool touchPressureSupported
        {
            get { return false; }
        }

        public static Gyroscope gyro
        {
            get { return s_gyro; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_button[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_buttonDown[button];
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        // The stand-in's own: the host's input device (any thread).
        public static void QueueKey(KeyCode key)
        {
            lock (s_sync)
            {
                s_queuedKeys.Add(key);
            }
        }

        public static void QueueTouch(Touch touch)
        {
            lock (s_sync)
            {
                s_queuedTouches.Add(touch);
            }
        }

        public static void QueueMouseButton(int button, bool pressed)
        {
            lock (s_sync)
            {
                s_queuedButtons.Add(new KeyValuePair<int, bool>(button, pressed));
            }
        }

        // The fingers held on the screen from the next frame on, at these positions; none lifts them all.
        public static void HoldTouches(params Vector2[] positions)
        {
            lock (s_sync)
            {
                s_fingers = positions;
            }
        }

        // One frame's value of an axis such as "Mouse ScrollWheel".
        public static void QueueAxis(string axisName, float value)
        {
            lock (s_sync)
            {
                s_queuedAxes[axisName] = value;
            }
        }

        // The stand-in's own: Engine calls it at the start of each frame.
        public static void BeginFrame()
        {
            lock (s_sync)
            {
                HashSet<KeyCode> held = new HashSet<KeyCode>(s_queuedKeys);
                s_held.ExceptWith(held);
                s_up = s_held;
                s_held = held;
                s_queuedKeys.Clear();
                s_fingerTouches = FingerTouches();
                s_queuedTouches.AddRange(s_fingerTouches);
                s_touches = s_queuedTouches.ToArray();
                s_queuedTouches.Clear();
                System.Array.Clear(s_buttonDown, 0, s_buttonDown.Length);
                foreach (KeyValuePair<int, bool> change in s_queuedButtons)
                {
                    s_buttonDown[change.Key] |= change.Value && !s_button[change.Key];
                    s_button[change.Key] = change.Value;
                }
                s_queuedButtons.Clear();
                s_axes = new Dictionary<string, float>(s_queuedAxes);
                s_queuedAxes.Clear();
            }
        }

        // This frame's touches of the held fingers, from last frame's.
        private static Touch[] FingerTouches()
        {
            List<Touch> touches = new List<Touch>();
            for (int i = 0; i < System.Math.Max(s_fingers.Length, s_fingerTouches.Length); i++)
            {
                bool held = i < s_fingerTouches.Length && s_fingerTouches[i].phase != TouchPhase.Ended;
                Touch touch = new Touch { fingerId = i };
                if (i < s_fingers.Length)
                {
                    touch.position = s_fingers[i];
                    touch.phase = !held ? TouchPhase.Began : s_fingerTouches[i].position.Equals(s_fingers[i]) ? TouchPhase.Stationary : TouchPhase.Moved;
                }
                else if (held)
                {
                    touch.position = s_fingerTouches[i].position;
                    touch.phase = TouchPhase.Ended;
                }
                else
                {
                    continue;
                }
                touches.Add(touch);
            }
            return touches.ToArray();
        }
    }
}
