// Stand-in for the Unity engine (UnityEngine.UI.Text): a Graphic whose mesh is the TextGenerator's quads (one per
// character) for its rect, in canvas units; preferred sizes come from the same generator.
namespace UnityEngine.UI
{
    /// <summary>
    /// This stub's Text has no font and lays out any text in a notional one; Unity's Text needs a
    /// font and builds no mesh when it has none.
    /// </summary>
    public class Text : Graphic
    {
        private string _Text = "";
        private int _FontSize = 14;
        private float _LineSpacing = 1;
        private TextAnchor _Alignment = TextAnchor.UpperLeft;
        private bool _BestFit;
        private int _MinSize = 10;
        private int _MaxSize = 40;
        private HorizontalWrapMode _HorizontalOverflow = HorizontalWrapMode.Wrap;
        private VerticalWrapMode _VerticalOverflow = VerticalWrapMode.Truncate;
        [System.NonSerialized] private TextGenerator _TextCache;
        [System.NonSerialized] private TextGenerator _TextCacheForLayout;

        public virtual string text
        {
            get { return _Text; }
            set { Set(ref _Text, value ?? ""); }
        }

        public int fontSize { get { return _FontSize; } set { Set(ref _FontSize, value); } }
        public float lineSpacing { get { return _LineSpacing; } set { Set(ref _LineSpacing, value); } }
        public TextAnchor alignment { get { return _Alignment; } set { Set(ref _Alignment, value); } }
        public bool resizeTextForBestFit { get { return _BestFit; } set { Set(ref _BestFit, value); } }
        public int resizeTextMinSize { get { return _MinSize; } set { Set(ref _MinSize, value); } }
        public int resizeTextMaxSize { get { return _MaxSize; } set { Set(ref _MaxSize, value); } }
        public HorizontalWrapMode horizontalOverflow { get { return _HorizontalOverflow; } set { Set(ref _HorizontalOverflow, value); } }
        public VerticalWrapMode verticalOverflow { get { return _VerticalOverflow; } set { Set(ref _VerticalOverflow, value); } }

        public TextGenerator cachedTextGenerator { get { return _TextCache ?? (_TextCache = new TextGenerator()); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return _TextCacheForLayout ?? (_TextCacheForLayout = new TextGenerator()); } }

        public float pixelsPerUnit
        {
            get
            {
                var theCanvas = canvas;
                return theCanvas != null && theCanvas.scaleFactor > 0 ? theCanvas.scaleFactor : 1;
            }
        }

        public virtual float preferredWidth
        {
            get { return cachedTextGeneratorForLayout.GetPreferredWidth(_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; }
        }

        public virtual float preferredHeight
        {
            get
            {
                var settings = GetGenerationSettings(new Vector2(GetPixelAdjustedRect().size.x, 0));
                return cachedTextGeneratorForLayout.GetPreferredHeight(_Text, settings) / pixelsPerUnit;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 aExtents)
        {
            return new TextGenerationSettings
            {
                generationExtents = aExtents,
                fontSize = _FontSize,
                lineSpacing = _LineSpacing,
                color = color,
                textAnchor = _Alignment,
                resizeTextForBestFit = _BestFit,
                resizeTextMinSize = _MinSize,
                resizeTextMaxSize = _MaxSize,
                horizontalOverflow = _HorizontalOverflow,
                verticalOverflow = _VerticalOverflow,
                scaleFactor = pixelsPerUnit,
                pivot = rectTransform.pivot,
            };
        }

        /// <summary>
        /// Copies the generator's quads scaled to canvas units with no pixel snapping; Unity's Text
        /// shifts them by a rounding offset so the first vertex lands on a whole pixel.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            cachedTextGenerator.Populate(_Text, GetGenerationSettings(rectTransform.rect.size));
            var verts = cachedTextGenerator.verts;
            var unitsPerPixel = 1 / pixelsPerUnit;
            var quad = new UIVertex[4];
            aVertexHelper.Clear();
            for (var i = 0; i < verts.Count; ++i)
            {
                quad[i & 3] = verts[i];
                quad[i & 3].position *= unitsPerPixel;
                if ((i & 3) == 3)
                    aVertexHelper.AddUIVertexQuad(quad);
            }
        }

        private void Set<T>(ref T aField, T aValue)
        {
            if (Equals(aField, aValue)) return;
            aField = aValue;
            SetVerticesDirty();
        }
    }
}
