// Part of the stand-in for the Unity engine: the immediate-mode GUI in text form (recorded each OnGUI pass for the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleLeft, MiddleCenter }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(string styleName) { }

        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUIContent
    {
    }

    /// <summary>
    /// Nothing is drawn: each OnGUI pass records its labels, boxes, buttons and text fields. A click
    /// the host asked for makes that button return true on the next pass; a typed text is what the
    /// n-th text field (1-based, in call order) returns on the next pass.
    /// </summary>
    public static class GUI
    {
        internal enum Kind { Label, Box, Button, TextField, PasswordField }

        internal struct Item
        {
            public Kind kind;
            public string text;
        }

        static List<Item> pass = new List<Item>();
        internal static List<Item> lastPass = new List<Item>();
        internal static string pendingClick;
        internal static readonly Dictionary<int, string> pendingText = new Dictionary<int, string>();
        static int fieldCount;

        internal static void BeginPass()
        {
            pass = new List<Item>();
            fieldCount = 0;
        }

        internal static void EndPass()
        {
            lastPass = pass;
            pendingClick = null;
            pendingText.Clear();
        }

        static void Record(Kind kind, string text) { pass.Add(new Item { kind = kind, text = text }); }

        public static void Label(Rect position, string text, GUIStyle style) { Record(Kind.Label, text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record(Kind.Box, text); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record(Kind.Button, text);
            if (pendingClick == text)
            {
                pendingClick = null;
                return true;
            }
            return false;
        }

        public static string TextField(Rect position, string text, GUIStyle style) { return Field(Kind.TextField, text); }
        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style) { return Field(Kind.PasswordField, password); }

        static string Field(Kind kind, string text)
        {
            fieldCount++;
            if (pendingText.TryGetValue(fieldCount, out string typed))
            {
                pendingText.Remove(fieldCount);
                text = typed;
            }
            Record(kind, text);
            return text;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
