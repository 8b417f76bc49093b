// Stand-in for the Unity engine (immediate-mode GUI: GUI, GUILayout, GUIStyle, GUIContent, GUISkin...): no screen, so controls return what they
// were given, but for the control a caller pressed by its text (GUI.Press).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Nothing is drawn and no input is read. Label, Box and the layout calls do nothing, Toggle
    /// and TextField return the value they were given, and scroll views keep their position. Button
    /// and SelectionGrid respond only to text named through GUI.Press, whereas Unity's controls
    /// answer the mouse and keyboard. Colours, depth and styles are stored but have no effect.
    /// </summary>
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");

        public GUIContent()
        {
            text = "";
            tooltip = "";
        }

        public GUIContent(string text) : this(text, "")
        {
        }

        public GUIContent(string text, string tooltip)
        {
            this.text = text;
            this.tooltip = tooltip;
        }

        public string text { get; set; }
        public string tooltip { get; set; }
        public Texture image { get; set; }
    }

    public class RectOffset
    {
        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }

        internal GUIStyleState copy()
        {
            return new GUIStyleState { textColor = textColor, background = background };
        }
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
            name = "";
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = other.normal.copy();
            hover = other.hover.copy();
            active = other.active.copy();
            onNormal = other.onNormal.copy();
            onHover = other.onHover.copy();
            onActive = other.onActive.copy();
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
        }

        public static GUIStyle none => new GUIStyle();

        public static implicit operator GUIStyle(string styleName) => GUI.skin.GetStyle(styleName);

        public string name { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
    }

    public class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>();

        public GUISkin()
        {
            name = "Default Skin";
            label = add("label");
            button = add("button");
            box = add("box");
            textField = add("textfield");
            toggle = add("toggle");
            window = add("window");
            scrollView = add("scrollview");
        }

        public GUIStyle label { get; set; }
        public GUIStyle button { get; set; }
        public GUIStyle box { get; set; }
        public GUIStyle textField { get; set; }
        public GUIStyle toggle { get; set; }
        public GUIStyle window { get; set; }
        public GUIStyle scrollView { get; set; }

        public GUIStyle GetStyle(string styleName)
        {
            return FindStyle(styleName) ?? new GUIStyle { name = styleName };
        }

        public GUIStyle FindStyle(string styleName)
        {
            return styleName != null && _styles.TryGetValue(styleName.ToLowerInvariant(), out GUIStyle style) ? style : null;
        }

        private GUIStyle add(string styleName)
        {
            GUIStyle style = new GUIStyle { name = styleName };
            _styles[styleName] = style;
            return style;
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string kind, object value)
        {
            this.kind = kind;
            this.value = value;
        }

        internal string kind { get; }
        internal object value { get; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin _skin;

        public static GUISkin skin
        {
            get => _skin ??= new GUISkin();
            set => _skin = value;
        }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }

        private static string pressed;

        // Not in Unity: nothing here draws or clicks, so the host (or a test) presses a control by its text; the first button
        // (or selection grid entry) that the next frame's OnGUI draws with that text takes the click.
        public static void Press(string text)
        {
            pressed = text;
        }

        internal static bool Clicked(string text)
        {
            if (pressed == null || pressed != text)
            {
                return false;
            }
            pressed = null;
            return true;
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Box(Rect position, string text)
        {
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        public static bool Button(Rect position, string text)
        {
            // A pressed text is taken even while GUI.enabled is false, unlike Unity, where a
            // disabled button never reports a click.
            return Clicked(text);
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
        {
            int index = pressed == null ? -1 : System.Array.IndexOf(texts, pressed);
            // Taking a new entry here leaves GUI.changed alone, as every control in this file
            // does, unlike Unity, which sets it when a control's value changes.
            return index >= 0 && Clicked(pressed) ? index : selected;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            // The window function runs once, straight away, and the rect comes back unchanged, so
            // DragWindow moves nothing; Unity calls it for each GUI event and returns the moved
            // rect.
            func?.Invoke(id);
            return clientRect;
        }

        public static void DragWindow()
        {
        }

        public static void DragWindow(Rect position)
        {
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption("ExpandWidth", expand);
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption("ExpandHeight", expand);

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Label(GUIContent content, params GUILayoutOption[] options)
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Clicked(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return value;
        }

        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options)
        {
            return value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            // The rect comes back as given, unlike Unity, which sizes it to fit the window's
            // contents.
            func?.Invoke(id);
            return screenRect;
        }
    }
}
