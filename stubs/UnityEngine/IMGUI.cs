// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle): nothing is drawn; a button answers true in the frame in which the host pressed its label, a text field answers what the host typed.

namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        private static readonly GUISkin defaultSkin = new GUISkin { name = "DefaultSkin" };
        private static GUISkin current;

        /// <summary>Setting null brings back the default skin, as in the engine.</summary>
        public static GUISkin skin { get { return current ?? defaultSkin; } set { current = value; } }

        public delegate void WindowFunction(int id);

        public static void DragWindow() { }

        internal static string lastLabel;

        /// <summary>True when the host pressed this label in the current frame (Engine.PressedGuiLabel).</summary>
        internal static bool Pressed(string text) { return text != null && text == Engine.PressedGuiLabel; }

        /// <summary>
        /// What the host typed for a text field: Engine.TypedGuiTexts keyed by the label drawn just
        /// before the field, else Engine.TypedGuiText, else the field keeps its text.
        /// </summary>
        internal static string Typed(string text)
        {
            string label = lastLabel;
            lastLabel = null;
            if (label != null && Engine.TypedGuiTexts.TryGetValue(label, out string typed)) return typed;
            return Engine.TypedGuiText ?? text;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.lastLabel = null;
            return GUI.Pressed(text);
        }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.lastLabel = text; }

        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Typed(text); }

        /// <summary>Answers the index of the pressed label, else the selection it was given.</summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            GUI.lastLabel = null;
            for (int i = 0; i < texts.Length; i++)
                if (GUI.Pressed(texts[i])) return i;
            return selected;
        }

        public static void Space(float pixels) { }

        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        /// <summary>Calls the window's function at once and keeps its rectangle.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            GUI.lastLabel = null;
            func(id);
            return screenRect;
        }
    }
}
