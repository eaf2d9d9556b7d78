// Stand-in for the game engine: the immediate-mode GUI. Nothing is drawn; every control of a
// frame is recorded (kind, screen rectangle, text or texture name) for the host to print, and the
// host's clicks, focus, typing and key events reach the controls of the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor = Color.white;
    }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public enum EventType { Repaint, KeyDown, KeyUp }

    public class Event
    {
        public EventType type;
        public bool isKey;
        public KeyCode keyCode;

        public static Event current = new Event();
    }

    /// <summary>One control drawn in a frame.</summary>
    public class GUIControl
    {
        public string kind;
        public Rect rect;
        public string text;
        public string style;

        public override string ToString() { return kind + " " + rect + " " + (text ?? "").Replace("\n", "\\n") + (style == "" ? "" : " [" + style + "]"); }
    }

    public static class GUI
    {
        public static Color color = Color.white;

        /// <summary>The controls of the frame being drawn, and of the last one drawn.</summary>
        static List<GUIControl> drawing = new List<GUIControl>();
        public static List<GUIControl> lastFrame = new List<GUIControl>();

        static readonly Stack<Vector2> groups = new Stack<Vector2>();
        static string nextName, focused, clickText, typed;
        static int clickIndex = -1;
        static KeyCode? key;
        static bool keyDown;

        /// <summary>The first button of the next frame whose text or texture name is text returns true.</summary>
        public static void ClickText(string text) { clickText = text; }

        /// <summary>The topmost button of the last frame under that point returns true in the next frame.</summary>
        public static bool ClickPoint(float x, float y)
        {
            List<GUIControl> buttons = lastFrame.Where(c => c.kind == "Button").ToList();
            clickIndex = buttons.FindLastIndex(c => c.rect.Contains(new Vector2(x, y)));
            return clickIndex >= 0;
        }

        /// <summary>Text that the focused text field takes in the next frame.</summary>
        public static void Type(string text) { typed = (typed ?? "") + text; }

        /// <summary>A key pressed: the next frame's GUI sees it go down, the one after that come up.</summary>
        public static void SendKey(KeyCode code) { key = code; keyDown = true; }

        public static void FocusControl(string name) { focused = name; }
        public static string GetNameOfFocusedControl() { return focused ?? ""; }
        public static void SetNextControlName(string name) { nextName = name; }

        public static void BeginGroup(Rect r)
        {
            Vector2 o = groups.Count > 0 ? groups.Peek() : new Vector2(0, 0);
            groups.Push(new Vector2(o.x + r.x, o.y + r.y));
        }

        public static void EndGroup() { groups.Pop(); }

        public static void Box(Rect r, string text) { Record("Box", r, text); }
        public static void Box(Rect r, string text, GUIStyle style) { Record("Box", r, text, style); }
        public static void Box(Rect r, Texture image) { Record("Box", r, Name(image)); }
        public static void Label(Rect r, string text) { Record("Label", r, text); }
        public static void Label(Rect r, string text, GUIStyle style) { Record("Label", r, text, style); }
        public static bool Button(Rect r, string text) { return Pressed(Record("Button", r, text)); }
        public static bool Button(Rect r, string text, GUIStyle style) { return Pressed(Record("Button", r, text, style)); }
        public static bool Button(Rect r, Texture image) { return Pressed(Record("Button", r, Name(image))); }

        public static string TextField(Rect r, string text, int maxLength, GUIStyle style)
        {
            string name = nextName;
            if (typed != null && name != null && name == focused)
            {
                text += typed;
                typed = null;
                if (text.Length > maxLength)
                {
                    text = text.Substring(0, maxLength);
                }
            }
            Record("TextField", r, text, style);
            return text;
        }

        static string Name(Texture t) { return t == null ? "" : t.name; }

        static GUIControl Record(string kind, Rect r, string text, GUIStyle style = null)
        {
            Vector2 o = groups.Count > 0 ? groups.Peek() : new Vector2(0, 0);
            GUIControl c = new GUIControl { kind = kind, rect = new Rect(r.x + o.x, r.y + o.y, r.width, r.height), text = text, style = style == null ? "" : style.name };
            drawing.Add(c);
            nextName = null;
            return c;
        }

        static bool Pressed(GUIControl c)
        {
            if (clickText != null && c.text == clickText)
            {
                clickText = null;
                return true;
            }
            if (clickIndex >= 0 && drawing.Count(d => d.kind == "Button") - 1 == clickIndex)
            {
                clickIndex = -1;
                return true;
            }
            return false;
        }

        internal static void BeginFrame()
        {
            drawing = new List<GUIControl>();
            groups.Clear();
            Event.current = key.HasValue ? new Event { type = keyDown ? EventType.KeyDown : EventType.KeyUp, isKey = true, keyCode = key.Value } : new Event();
            if (!keyDown) key = null;
            keyDown = false;
        }

        /// <summary>A click or typing that no control took this frame is dropped.</summary>
        internal static void EndFrame()
        {
            lastFrame = drawing;
            clickText = null;
            clickIndex = -1;
            typed = null;
            Event.current = new Event();
        }

        internal static void Reset()
        {
            drawing = new List<GUIControl>();
            lastFrame = new List<GUIControl>();
            groups.Clear();
            nextName = focused = clickText = typed = null;
            clickIndex = -1;
            key = null;
            keyDown = false;
            color = Color.white;
            Event.current = new Event();
        }
    }
}
