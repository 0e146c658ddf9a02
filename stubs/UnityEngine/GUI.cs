// Stand-in for the game engine's immediate-mode GUI and input. Every control drawn in OnGUI is
// recorded for the frame so the host can list it; the host clicks a control by its text, types
// into the Nth text field, presses keys, moves the mouse and touches. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, MiddleCenter }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object { }

    public class Event
    {
        public static Event current = new Event();
        public bool isKey;
        public KeyCode keyCode;
    }

    // One control drawn in the last pass.
    public struct GUIControl
    {
        public string kind;
        public string text;
        public Rect rect;

        public override string ToString() { return kind + " \"" + text + "\" " + rect; }
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;
        static List<GUIControl> pass = new List<GUIControl>();
        static List<GUIControl> drawn = new List<GUIControl>();
        static string click;
        static string clicked;
        static Dictionary<int, string> typed = new Dictionary<int, string>();
        static int fields;

        // What the last frame drew.
        public static GUIControl[] controls { get { return drawn.ToArray(); } }

        // Host side: the control with this text is pressed on the next pass.
        public static void Click(string text) { click = text; }

        // Host side: the Nth text field drawn in the next pass returns this text.
        public static void Type(int field, string text) { typed[field] = text; }

        internal static void Reset()
        {
            drawn.Clear();
            click = null;
            typed.Clear();
        }

        internal static void BeginPass()
        {
            pass = new List<GUIControl>();
            fields = 0;
            clicked = click;
            click = null;
            color = Color.white;
            // Only one key per frame reaches the scripts here, taken from an unordered set when
            // several go down at once, and isKey stays set for the whole pass, whereas the engine
            // sends a separate event for each key.
            Event.current = new Event { isKey = Input.pressed != KeyCode.None, keyCode = Input.pressed };
        }

        internal static void EndPass()
        {
            drawn = pass;
            if (clicked != null)
                Debug.Log("no control \"" + clicked + "\" to click");
            typed.Clear();
        }

        static bool Draw(string kind, Rect rect, string text)
        {
            pass.Add(new GUIControl { kind = kind, text = text ?? "", rect = rect });
            if (clicked == null || clicked != text)
                return false;
            clicked = null;
            return true;
        }

        public static bool Button(Rect position, string text) { return Draw("Button", position, text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Draw("Button", position, text); }

        public static bool Toggle(Rect position, bool value, string text) { return Draw("Toggle " + (value ? "[x]" : "[ ]"), position, text) ? !value : value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, text); }

        /// <summary>
        /// xCount and style are ignored and every entry is recorded with the same whole rect,
        /// whereas the engine lays the texts out in a grid of xCount columns.
        /// </summary>
        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
        {
            for (int i = 0; i < texts.Length; i++)
                if (Draw(i == selected ? "Entry [x]" : "Entry", position, texts[i]))
                    selected = i;
            return selected;
        }

        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            string value;
            if (typed.TryGetValue(fields++, out value))
                text = value.Length > maxLength ? value.Substring(0, maxLength) : value;
            Draw("TextField " + (fields - 1), position, text);
            return text;
        }

        public static string TextField(Rect position, string text) { return TextField(position, text, int.MaxValue, null); }

        public static void Label(Rect position, string text) { Draw("Label", position, text); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", position, text); }

        public static void Box(Rect position, string text) { Draw("Box", position, text); }
        public static void Box(Rect position, string text, GUIStyle style) { Draw("Box", position, text); }

        public static void DrawTexture(Rect position, Texture image) { Draw("Texture", position, image != null ? image.name : ""); }

        /// <summary>
        /// This returns the position unchanged and clips nothing, whereas in the engine the user's
        /// scrolling changes the returned position.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }

        public static void EndScrollView() { }
    }

    /// <summary>
    /// The numeric values here do not match the engine's KeyCode values, so casts to or from int
    /// give other results.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    // Fed by the host; read by the scripts as this frame's state.
    public static class Input
    {
        static HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();
        static bool hostButton, button, buttonDown, buttonUp;
        static List<Touch> hostTouches = new List<Touch>();
        static Touch[] frameTouches = new Touch[0];
        internal static KeyCode pressed;

        public static Vector3 mousePosition;

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown)
                hostKeys.Add(key);
            else
                hostKeys.Remove(key);
        }

        public static void SetMouseButton(bool isDown) { hostButton = isDown; }

        // A touch that begins at the mouse position in the next frame.
        public static void AddTouch() { hostTouches.Add(new Touch { phase = TouchPhase.Began, position = mousePosition }); }

        internal static void Reset()
        {
            hostKeys.Clear();
            held.Clear();
            hostButton = false;
            hostTouches.Clear();
            BeginFrame();
        }

        internal static void BeginFrame()
        {
            down = new HashSet<KeyCode>(hostKeys.Except(held));
            up = new HashSet<KeyCode>(held.Except(hostKeys));
            held = new HashSet<KeyCode>(hostKeys);
            pressed = down.FirstOrDefault();
            buttonDown = hostButton && !button;
            buttonUp = button && !hostButton;
            button = hostButton;
            frameTouches = hostTouches.ToArray();
            hostTouches.Clear();
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        /// <summary>
        /// Only button 0 is modelled, so buttons 1 and 2 always read false, whereas the engine
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int b) { return b == 0 && button; }
        public static bool GetMouseButtonDown(int b) { return b == 0 && buttonDown; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && buttonUp; }

        /// <summary>
        /// Each touch lasts a single frame in phase Began, whereas the engine follows a touch
        /// through Moved, Stationary and Ended.
        /// </summary>
        public static Touch[] touches { get { return frameTouches; } }
    }
}
