// Stand-in for UnityEngine's IMGUI (GUI, GUILayout): labels are collected for the host, a button answers the host's click by label.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) => Engine.GuiLines.Add(text);

        public static bool Button(Rect position, string text) => ButtonPressed(text);

        /// <summary>Records the button and answers true once when the host clicked this label.</summary>
        internal static bool ButtonPressed(string text)
        {
            Engine.GuiLines.Add("[button] " + text);
            if (Engine.PendingGuiClick == text)
            {
                Engine.PendingGuiClick = null;
                return true;
            }
            return false;
        }
    }

    public static class GUILayout
    {
        private static readonly GUILayoutOption Option = new GUILayoutOption();

        public static void Label(string text, params GUILayoutOption[] options) => Engine.GuiLines.Add(text);

        public static bool Button(string text, params GUILayoutOption[] options) => GUI.ButtonPressed(text);

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static GUILayoutOption Width(float width) => Option;

        public static GUILayoutOption Height(float height) => Option;
    }
}
