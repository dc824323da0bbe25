// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUISkin, GUIStyle, GUIStyleState): a label is printed to the log as the screen would show it, when its text changes.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class GUIStyleState
    {
        public Color textColor { get; set; } = Color.white;
    }

    public partial class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            normal.textColor = other.normal.textColor;
        }

        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public partial class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static partial class GUI
    {
        private static readonly Dictionary<Rect, (string text, int frame)> s_Labels = new Dictionary<Rect, (string, int)>();

        static GUI() => SceneManager.sceneBuilt += _ => s_Labels.Clear();

        public static GUISkin skin { get; set; } = new GUISkin();

        /// <summary>Prints "[GUI] text" when the label at this rect shows new text or was not drawn the frame before.</summary>
        public static void Label(Rect position, string text, GUIStyle style)
        {
            var shown = s_Labels.TryGetValue(position, out var last) && last.text == text && last.frame >= Time.frameCount - 1;
            s_Labels[position] = (text, Time.frameCount);
            if (!shown)
                Debug.Sink("[GUI] " + text);
        }
    }
}
