// Stand-in for TextMesh Pro's TMPro text (TMP_Text, TextMeshProUGUI, TextAlignmentOptions, TMP_StyleSheet, TMP_Style):
// keeps the text and its settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028
    }

    public class TMP_Style
    {
        public TMP_Style(string name) { this.name = name; }
        public string name { get; }
    }

    // The application's style sheet asset is not in the files: it holds every style the project names.
    public class TMP_StyleSheet : ScriptableObject
    {
        readonly Dictionary<string, TMP_Style> styles = new Dictionary<string, TMP_Style>();

        internal static readonly TMP_StyleSheet defaultStyleSheet = new TMP_StyleSheet();

        public TMP_Style GetStyle(string name)
        {
            if (!styles.TryGetValue(name, out var style)) styles[name] = style = new TMP_Style(name);
            return style;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TMP_StyleSheet styleSheet { get; set; } = TMP_StyleSheet.defaultStyleSheet;
        public TMP_Style textStyle { get; set; }

        public void SetText(string sourceText) { text = sourceText; }

        // No font is loaded: an average glyph is half the font size wide and a line 1.2 times as high.
        public Vector2 GetPreferredValues(string text)
        {
            var lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (var line in lines) longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize * 1.2f);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
