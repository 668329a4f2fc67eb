// Part of the stand-in for the Unity engine: Input (keys, mouse, touches) fed by the host, location service off.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }

    /// <summary>The device location: switched off by the user, it never starts.</summary>
    public class LocationService
    {
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get { return LocationServiceStatus.Stopped; } }
        public LocationInfo lastData { get { return new LocationInfo(); } }

        public void Start(float desiredAccuracyInMeters = 10f, float updateDistanceInMeters = 10f) { }
        public void Stop() { }
    }

    /// <summary>
    /// The host sets what is held (keys, the mouse, the fingers) with the Host* calls; BeginFrame, called at
    /// the start of every frame, takes that state for the frame and derives the down/up edges from the last one.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        static Vector3 hostMousePosition;
        static bool hostMouseButton;
        static bool mouseButton;
        static bool lastMouseButton;

        static Vector2[] hostTouches = new Vector2[0];
        static Vector2[] lastTouchPositions = new Vector2[0];
        static Touch[] frameTouches = new Touch[0];

        public static readonly LocationService location = new LocationService();

        //--------------------------------------------------------------------------------------------------------------
        // Host side
        public static void HostSetKey(KeyCode key, bool down)
        {
            if (down)
                hostKeys.Add(key);
            else
                hostKeys.Remove(key);
        }

        /// <summary>Mouse position in screen pixels (origin bottom left) and whether the left button is held.</summary>
        public static void HostSetMouse(Vector3 position, bool buttonDown)
        {
            hostMousePosition = position;
            hostMouseButton = buttonDown;
        }

        /// <summary>The fingers now on the screen, in screen pixels; the index is the finger id. None: all lifted.</summary>
        public static void HostSetTouches(params Vector2[] positions)
        {
            hostTouches = positions ?? new Vector2[0];
        }

        internal static void BeginFrame()
        {
            keys = new HashSet<KeyCode>(hostKeys);

            lastMouseButton = mouseButton;
            mouseButton = hostMouseButton;
            mousePosition = hostMousePosition;

            List<Touch> touches = new List<Touch>();
            for (int i = 0; i < hostTouches.Length; i++)
            {
                bool wasDown = i < lastTouchPositions.Length;
                Vector2 delta = wasDown ? hostTouches[i] - lastTouchPositions[i] : Vector2.zero;
                TouchPhase phase = !wasDown ? TouchPhase.Began : delta.sqrMagnitude == 0f ? TouchPhase.Stationary : TouchPhase.Moved;
                touches.Add(new Touch { fingerId = i, position = hostTouches[i], deltaPosition = delta, phase = phase });
            }
            // A lifted finger shows once more, as Ended.
            for (int i = hostTouches.Length; i < lastTouchPositions.Length; i++)
                touches.Add(new Touch { fingerId = i, position = lastTouchPositions[i], phase = TouchPhase.Ended });

            lastTouchPositions = (Vector2[])hostTouches.Clone();
            frameTouches = touches.ToArray();
        }

        //--------------------------------------------------------------------------------------------------------------
        // Game side
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        /// <summary>Horizontal and Vertical from WASD and the arrow keys; no other axis moves (the scroll wheel stays 0).</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default:
                    return 0f;
            }
        }

        /// <summary>Only the left button (0) is fed.</summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButton && !lastMouseButton; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseButton && lastMouseButton; }

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { return frameTouches.Length; } }

        public static Touch GetTouch(int index) { return frameTouches[index]; }
    }
}
