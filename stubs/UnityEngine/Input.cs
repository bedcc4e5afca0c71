// Stand-in for UnityEngine.Input: no device, so a caller (the start command or a test) queues the
// player's input with the Press/Tap/SetAxis methods; it is seen during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32, E = 101, K = 107, Q = 113, W = 119 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> setPendingDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> setDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> setUp = new HashSet<KeyCode>();
        static readonly List<Touch> listPendingTouches = new List<Touch>();
        static readonly List<Touch> listTouches = new List<Touch>();
        static readonly Dictionary<string, float> dicAxes = new Dictionary<string, float>();
        static bool bPendingMouseDown, bMouseDown;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return listTouches.Count; } }

        public static Touch GetTouch(int index) { return listTouches[index]; }
        public static bool GetKeyDown(KeyCode key) { return setDown.Contains(key); }
        /// <summary>
        /// Nothing ever fills setUp, so this stub never reports a key release, unlike Unity, which
        /// returns true in the frame the key is let go.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return setUp.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && bMouseDown; }
        /// <summary>
        /// An axis that was never set gives 0 here, whereas Unity throws for an axis name that its
        /// input settings do not define.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return dicAxes.TryGetValue(axisName, out float v) ? v : 0f; }

        /// <summary>The key goes down in the next frame.</summary>
        public static void Press(KeyCode key) { setPendingDown.Add(key); }
        /// <summary>A finger or mouse press at this screen point in the next frame.</summary>
        public static void Tap(Vector2 screenPoint) { Touch(screenPoint, TouchPhase.Began); bPendingMouseDown = true; }
        public static void Touch(Vector2 screenPoint, TouchPhase phase)
        {
            listPendingTouches.Add(new Touch { phase = phase, position = screenPoint });
            mousePosition = screenPoint;
        }
        public static void SetAxis(string axisName, float value) { dicAxes[axisName] = value; }

        internal static void BeginFrame()
        {
            setDown.Clear();
            setUp.Clear();
            setDown.UnionWith(setPendingDown);
            setPendingDown.Clear();
            listTouches.Clear();
            listTouches.AddRange(listPendingTouches);
            listPendingTouches.Clear();
            bMouseDown = bPendingMouseDown;
            bPendingMouseDown = false;
        }

        internal static void ResetAll()
        {
            setPendingDown.Clear(); setDown.Clear(); setUp.Clear();
            listPendingTouches.Clear(); listTouches.Clear(); dicAxes.Clear();
            bPendingMouseDown = bMouseDown = false;
            mousePosition = Vector3.zero;
        }
    }
}
