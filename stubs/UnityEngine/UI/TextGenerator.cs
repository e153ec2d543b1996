// Stand-in for the Unity engine (UnityEngine.TextGenerator and its value types): lays text out in a notional
// monospace font, each character half the font size wide and each line the font size times the line spacing
// high, with word wrap, truncation, alignment and best fit; one quad of four vertices per character (zero-area
// quads for white space), positions in pixels (times scaleFactor) relative to the rect's pivot.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public sealed class TextGenerator
    {
        private readonly List<UIVertex> _Verts = new List<UIVertex>();
        private readonly List<UICharInfo> _Characters = new List<UICharInfo>();
        private readonly List<UILineInfo> _Lines = new List<UILineInfo>();

        public IList<UIVertex> verts { get { return _Verts; } }
        public IList<UICharInfo> characters { get { return _Characters; } }
        public IList<UILineInfo> lines { get { return _Lines; } }
        public int fontSizeUsedForBestFit { get; private set; }
        public Rect rectExtents { get; private set; }

        public float GetPreferredWidth(string aText, TextGenerationSettings aSettings)
        {
            aSettings.horizontalOverflow = HorizontalWrapMode.Overflow;
            aSettings.verticalOverflow = VerticalWrapMode.Overflow;
            Populate(aText, aSettings);
            return rectExtents.width;
        }

        public float GetPreferredHeight(string aText, TextGenerationSettings aSettings)
        {
            aSettings.verticalOverflow = VerticalWrapMode.Overflow;
            Populate(aText, aSettings);
            return rectExtents.height;
        }

        public bool Populate(string aText, TextGenerationSettings aSettings)
        {
            aText = aText ?? "";
            var scale = aSettings.scaleFactor > 0 ? aSettings.scaleFactor : 1f;
            var extents = aSettings.generationExtents * scale;
            var size = aSettings.fontSize;
            var lines = Layout(aText, size * scale, aSettings, extents);

            // Best fit: the largest size from the maximum down that fits the rect, else the minimum.
            if (aSettings.resizeTextForBestFit && extents.x > 0 && extents.y > 0)
            {
                for (size = aSettings.resizeTextMaxSize; ; --size)
                {
                    lines = Layout(aText, size * scale, aSettings, extents);
                    if (size <= aSettings.resizeTextMinSize || Fits(aText, lines, size * scale, aSettings, extents))
                        break;
                }
            }
            fontSizeUsedForBestFit = size;

            var fontPx = size * scale;
            var charWidth = fontPx * 0.5f;
            var lineHeight = fontPx * aSettings.lineSpacing;
            if (aSettings.verticalOverflow == VerticalWrapMode.Truncate && lineHeight > 0)
            {
                var fitting = Math.Max(0, (int)Math.Floor(extents.y / lineHeight + 0.001f));
                if (lines.Count > fitting)
                    lines.RemoveRange(fitting, lines.Count - fitting);
            }

            _Verts.Clear();
            _Characters.Clear();
            _Lines.Clear();
            var hAlign = (int)aSettings.textAnchor % 3 * 0.5f;
            var vAlign = (int)aSettings.textAnchor / 3 * 0.5f;
            var blockWidth = 0f;
            foreach (var line in lines)
                blockWidth = Math.Max(blockWidth, VisibleLength(aText, line.Item1, line.Item2) * charWidth);
            var blockHeight = lines.Count * lineHeight;
            var left = -aSettings.pivot.x * extents.x;
            var top = (1 - aSettings.pivot.y) * extents.y - (extents.y - blockHeight) * vAlign;
            var minX = float.MaxValue;
            Color32 color = aSettings.color;

            for (var l = 0; l < lines.Count; ++l)
            {
                int start = lines[l].Item1, end = lines[l].Item2;
                var lineTop = top - l * lineHeight;
                var x = left + (extents.x - VisibleLength(aText, start, end) * charWidth) * hAlign;
                minX = Math.Min(minX, x);
                _Lines.Add(new UILineInfo { startCharIdx = start, height = (int)Math.Round(lineHeight) });

                for (var c = start; c < end; ++c, x += charWidth)
                {
                    var blank = char.IsWhiteSpace(aText[c]);
                    _Characters.Add(new UICharInfo { cursorPos = new Vector2(x, lineTop), charWidth = aText[c] == '\n' ? 0 : charWidth });
                    var right = blank ? x : x + charWidth;
                    var bottom = blank ? lineTop : lineTop - fontPx;
                    AddVert(x, lineTop, 0, 1, color);
                    AddVert(right, lineTop, 1, 1, color);
                    AddVert(right, bottom, 1, 0, color);
                    AddVert(x, bottom, 0, 0, color);
                }
            }
            rectExtents = lines.Count == 0 ? new Rect(0, 0, 0, 0) : new Rect(minX, top - blockHeight, blockWidth, blockHeight);
            // Always true in this stub; Unity's TextGenerator.Populate gives false when it cannot
            // generate, as when the settings carry no font.
            return true;
        }

        private void AddVert(float aX, float aY, float aU, float aV, Color32 aColor)
        {
            _Verts.Add(new UIVertex { position = new Vector3(aX, aY, 0), color = aColor, uv0 = new Vector2(aU, aV) });
        }

        private static bool Fits(string aText, List<Tuple<int, int>> aLines, float aFontPx, TextGenerationSettings aSettings, Vector2 aExtents)
        {
            if (aLines.Count * aFontPx * aSettings.lineSpacing > aExtents.y + 0.001f)
                return false;
            foreach (var line in aLines)
                if (VisibleLength(aText, line.Item1, line.Item2) * aFontPx * 0.5f > aExtents.x + 0.001f)
                    return false;
            return true;
        }

        // Characters of a line up to its last non-blank one: trailing spaces and the line break take no width.
        private static int VisibleLength(string aText, int aStart, int aEnd)
        {
            while (aEnd > aStart && char.IsWhiteSpace(aText[aEnd - 1]))
                --aEnd;
            return aEnd - aStart;
        }

        // Lines as [start, end) ranges of the text; a line keeps the spaces it broke at and its '\n'.
        private static List<Tuple<int, int>> Layout(string aText, float aFontPx, TextGenerationSettings aSettings, Vector2 aExtents)
        {
            var lines = new List<Tuple<int, int>>();
            if (aText.Length == 0)
                return lines;
            var perLine = aSettings.horizontalOverflow == HorizontalWrapMode.Wrap && aFontPx > 0
                ? Math.Max(1, (int)Math.Floor(aExtents.x / (aFontPx * 0.5f) + 0.001f))
                : int.MaxValue;

            for (var start = 0; start <= aText.Length;)
            {
                var newline = aText.IndexOf('\n', start);
                var end = newline < 0 ? aText.Length : newline;

                while (end - start > perLine)
                {
                    var space = aText.LastIndexOf(' ', start + perLine, perLine + 1);
                    var next = space > start ? space + 1 : start + perLine;
                    while (next < end && aText[next] == ' ')
                        ++next;
                    lines.Add(Tuple.Create(start, next));
                    start = next;
                }
                lines.Add(Tuple.Create(start, newline < 0 ? end : end + 1));
                if (newline < 0)
                    break;
                start = end + 1;
            }
            return lines;
        }
    }
}
