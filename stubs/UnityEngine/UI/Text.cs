// Stand-in for Unity's UnityEngine.UI.Text: holds its string, colour and font settings; draws nothing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        string textValue = "";
        TextGenerator generator;

        public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }

        public int fontSize { get; set; } = 14;

        public float lineSpacing { get; set; } = 1f;

        public bool resizeTextForBestFit { get; set; }

        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;

        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;

        public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator()); } }

        /// <summary>
        /// Sets only font size, horizontal overflow and extents; Unity's also sets the font,
        /// spacing and alignment.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                fontSize = fontSize,
                horizontalOverflow = horizontalOverflow,
                generationExtents = extents,
            };
        }
    }
}
