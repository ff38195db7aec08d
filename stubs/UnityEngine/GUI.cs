// Stand-in for the engine's immediate-mode GUI: draws nothing, records each control (kind, screen rect, text) and answers clicks the host places.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleToFit }

    public class GUIStyle { }

    /// <summary>One control of the last OnGUI pass; rect is in screen pixels, top-left origin (after GUI.matrix and scroll views).</summary>
    public class GUIRecord
    {
        public string kind;
        public Rect rect;
        public string text;
        public GUIRecord(string kind, Rect rect, string text) { this.kind = kind; this.rect = rect; this.text = text; }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1:0},{2:0} {3:0}x{4:0}) \"{5}\"", kind, rect.x, rect.y, rect.width, rect.height, text);
        }
    }

    public class Event
    {
        public Vector2 mousePosition;

        // The mouse in the current GUI space: top-left origin, through the inverse of GUI.matrix and the open scroll views.
        public static Event current
        {
            get
            {
                Vector3 m = Input.mousePosition;
                Vector3 p = GUI.matrix.inverse.MultiplyPoint3x4(new Vector3(m.x, Screen.height - m.y, 0f));
                return new Event { mousePosition = new Vector2(p.x, p.y) - GUI.Offset };
            }
        }
    }

    public static class GUI
    {
        /// <summary>Controls of the last OnGUI pass (cleared when a pass begins).</summary>
        public static List<GUIRecord> Drawn = new List<GUIRecord>();
        static Vector2? click;

        /// <summary>Host: a click at a screen point (top-left origin), taken by the first clickable control containing it in the next OnGUI pass.</summary>
        // The mouse moves to the click (Input's bottom-left origin), so Event.current sees it there too.
        public static void Click(Vector2 screenPoint)
        {
            click = screenPoint;
            Input.SetMousePosition(new Vector3(screenPoint.x, Screen.height - screenPoint.y, 0f));
        }

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool changed, enabled = true;

        struct Clip { public Vector2 offset; public Rect screen; }
        static readonly Stack<Clip> clips = new Stack<Clip>();
        internal static Vector2 Offset { get { return clips.Count > 0 ? clips.Peek().offset : Vector2.zero; } }

        internal static void InternalBeginFrame()
        {
            Drawn.Clear();
            InternalBeginOnGUI();
        }

        // Per behaviour, as the engine resets its GUI state before each OnGUI.
        internal static void InternalBeginOnGUI()
        {
            matrix = Matrix4x4.identity;
            color = backgroundColor = contentColor = Color.white;
            changed = false;
            enabled = true;
            clips.Clear();
        }

        internal static void InternalEndFrame() { click = null; }

        static Rect ToScreen(Rect r)
        {
            Vector2 o = Offset;
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x + o.x, r.y + o.y, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.x + r.width + o.x, r.y + r.height + o.y, 0f));
            return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        static Rect Record(string kind, Rect r, string text)
        {
            Rect s = ToScreen(r);
            Drawn.Add(new GUIRecord(kind, s, text ?? ""));
            return s;
        }

        // Takes the pending click if it falls in the screen rect (and inside the open scroll view).
        static bool Take(Rect screen, out Vector2 point)
        {
            point = click ?? Vector2.zero;
            if (!click.HasValue || !enabled || !screen.Contains(point)) return false;
            if (clips.Count > 0 && !clips.Peek().screen.Contains(point)) return false;
            click = null;
            return true;
        }

        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }
        public static void Box(Rect position, string text) { Box(position, text, null); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text); }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill, bool alphaBlend = true, float imageAspect = 0f)
        {
            Record("DrawTexture", position, image != null ? image.name : "");
        }

        public static bool Button(Rect position, string text) { return Button(position, text, null); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Press("Button", position, text); }
        public static bool RepeatButton(Rect position, string text) { return RepeatButton(position, text, null); }
        public static bool RepeatButton(Rect position, string text, GUIStyle style) { return Press("RepeatButton", position, text); }

        static bool Press(string kind, Rect position, string text)
        {
            Vector2 p;
            if (!Take(Record(kind, position, text), out p)) return false;
            changed = true;
            return true;
        }

        // Each cell is recorded ("Toolbar", the selected one "Toolbar*"); a click on a cell selects it.
        public static int Toolbar(Rect position, int selected, string[] texts, GUIStyle style)
        {
            int result = selected;
            float w = position.width / Mathf.Max(1, texts.Length);
            for (int i = 0; i < texts.Length; i++)
            {
                Vector2 p;
                if (Take(Record(i == selected ? "Toolbar*" : "Toolbar", new Rect(position.x + i * w, position.y, w, position.height), texts[i]), out p))
                {
                    result = i;
                    changed = true;
                }
            }
            return result;
        }

        // A click on the slider sets the value at the clicked point.
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            Rect s = Record("HorizontalSlider", position, value.ToString("0.##", CultureInfo.InvariantCulture));
            Vector2 p;
            if (Take(s, out p) && s.width > 0f)
            {
                float v = Mathf.Lerp(leftValue, rightValue, (p.x - s.x) / s.width);
                if (v != value) changed = true;
                value = v;
            }
            return value;
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            Vector2 p;
            Take(Record("TextField", position, text), out p);
            return text;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return BeginScrollView(position, scrollPosition, viewRect, false, false);
        }
        // Contents at viewRect's corner show at position's corner, moved by scrollPosition; clicks are clipped to position.
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            Rect screen = ToScreen(position);
            if (clips.Count > 0)
            {
                Rect c = clips.Peek().screen;
                float x = Mathf.Max(c.x, screen.x), y = Mathf.Max(c.y, screen.y);
                screen = new Rect(x, y, Mathf.Max(0f, Mathf.Min(c.x + c.width, screen.x + screen.width) - x), Mathf.Max(0f, Mathf.Min(c.y + c.height, screen.y + screen.height) - y));
            }
            Vector2 offset = Offset + new Vector2(position.x - scrollPosition.x - viewRect.x, position.y - scrollPosition.y - viewRect.y);
            clips.Push(new Clip { offset = offset, screen = screen });
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if (clips.Count > 0) clips.Pop();
        }
    }
}
