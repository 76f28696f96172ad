// Stand-in for the Unity engine (UnityEngine.UI): Text keeps its string and font settings; nothing is drawn.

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
        bool m_BestFit;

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
        public bool resizeTextForBestFit { get => m_BestFit; set => m_BestFit = value; }

        public override Texture mainTexture => font != null && font.material != null && font.material.mainTexture != null ? font.material.mainTexture : base.mainTexture;
    }
}
