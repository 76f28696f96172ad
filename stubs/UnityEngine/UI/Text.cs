// Stand-in for the Unity engine (UnityEngine.UI): Text keeps its string and font settings; nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        static Font s_DefaultFont;
        static Font DefaultFont => s_DefaultFont ??= new Font("Arial");

        Font m_Font;
        bool m_FontSet;
        protected string m_Text = "";
        int m_FontSize = 14;
        FontStyle m_FontStyle = FontStyle.Normal;
        TextAnchor m_Alignment = TextAnchor.UpperLeft;
        bool m_AlignByGeometry;
        bool m_RichText = true;
        bool m_BestFit;
        int m_MinSize = 10;
        int m_MaxSize = 40;
        float m_LineSpacing = 1f;
        HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        // A Text made without a prefab shows in the built-in font, as in the editor.
        public Font font
        {
            get => m_FontSet ? m_Font : DefaultFont;
            set { m_Font = value; m_FontSet = true; SetAllDirty(); }
        }

        public virtual string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
        public bool alignByGeometry { get => m_AlignByGeometry; set => m_AlignByGeometry = value; }
        public bool supportRichText { get => m_RichText; set => m_RichText = value; }
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }
        public int resizeTextMinSize { get => m_MinSize; set => m_MinSize = value; }
        public int resizeTextMaxSize { get => m_MaxSize; set => m_MaxSize = value; }
        public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set => m_VerticalOverflow = value; }
        public float pixelsPerUnit => canvas != null ? canvas.scaleFactor : 1f;

        public override Texture mainTexture => font != null && font.material != null && font.material.mainTexture != null ? font.material.mainTexture : base.mainTexture;

        // Layout sizes are estimated: half the font size per character, one line height per line.
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * m_FontSize * 0.5f;
            }
        }
        public virtual float preferredHeight => (m_Text.Length == 0 ? 1 : m_Text.Split('\n').Length) * m_FontSize * m_LineSpacing;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        public void FontTextureChanged() { }
    }
}
