// Stand-in for TextMeshPro's uGUI text and input field (TMPro): plain components the screen printer reads.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center }
    public enum FontStyles { Normal, Bold }

    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = string.Empty;
        public float fontSize { get; set; }
        public bool richText { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public FontStyles fontStyle { get; set; }
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber }
        public class OnChangeEvent : UnityEvent<string> { }

        private string m_Text = string.Empty;
        public RectTransform textViewport { get; set; }
        public TextMeshProUGUI textComponent { get; set; }
        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        /// <summary>Setting the text shows it and raises onValueChanged, as typing does.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= string.Empty;
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (value == m_Text) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
