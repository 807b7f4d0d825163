// Stand-in for Unity's UnityEngine.TextGenerator and its settings: counts the lines a text would take, with an even glyph width of half the font size.
namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public bool generateOutOfBounds;
    }

    public sealed class TextGenerator
    {
        /// <summary>The number of lines of the last Populate.</summary>
        public int lineCount { get; private set; }

        /// <summary>Breaks the text into lines: at each newline and, when wrapping, between words where a
        /// line would pass the width. No font is read: each character is taken as half the font size wide.</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            float glyph = Mathf.Max(1, settings.fontSize) * 0.5f;
            float width = settings.generationExtents.x;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && width > 0;
            int lines = 0;
            foreach (var paragraph in (str ?? "").Split('\n'))
            {
                lines++;
                if (!wrap) continue;
                float used = 0;
                foreach (var word in paragraph.Split(' '))
                {
                    float w = word.Length * glyph;
                    float needed = used > 0 ? used + glyph + w : w;
                    if (used > 0 && needed > width) { lines++; used = w; }
                    else used = needed;
                    // A word wider than the line is broken over as many lines as it needs.
                    if (used > width && word.Length > 1)
                    {
                        int extra = Mathf.CeilToInt(used / width) - 1;
                        lines += extra;
                        used -= extra * width;
                    }
                }
            }
            lineCount = lines;
            return true;
        }
    }
}
