/*
 * Resizes a Text's rect so its content fits on one line, and can shift it vertically toward the
 * centre of its anchor area. Start saves the rect's original offsets. Whenever the text or rect
 * size changes, Update restores them, optionally stretches to the anchor span, and shrinks the
 * height to the unwrapped text's aspect ratio. It then recentres when the Text is a
 * TextWithBounds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class PreventLineWrapComponent : MonoBehaviour
    {
        private Text _Text;
        private Vector2 _OriginalOffsetMax;
        private Vector2 _OriginalOffsetMin;
        private string _PreviousText;
        private Rect _PreviousRect;
        public string ReferenceText;
        public bool StretchToAnchorSize;
        public float CenterAmount = 1.0f;

        private void Start()
        {
            _Text = GetComponent<Text>();
            _OriginalOffsetMax = _Text.rectTransform.offsetMax;
            _OriginalOffsetMin = _Text.rectTransform.offsetMin;
        }

        private void Update()
        {
            if (_Text == null)
                return;

            if (_PreviousText != _Text.text || !_PreviousRect.Equals(_Text.rectTransform.rect))
            {
                // Restoring the saved offsets first makes each pass start from the same size
                // rather than from an earlier shrink.
                _Text.rectTransform.offsetMax = _OriginalOffsetMax;
                _Text.rectTransform.offsetMin = _OriginalOffsetMin;

                var parentRTransform = _Text.rectTransform.parent as RectTransform;
                var parentRect = parentRTransform.rect;
                var denormalizedSizeX = (_Text.rectTransform.anchorMax.x - _Text.rectTransform.anchorMin.x) * parentRect.width;
                var denormalizedSizeY = (_Text.rectTransform.anchorMax.y - _Text.rectTransform.anchorMin.y) * parentRect.height;

                if(StretchToAnchorSize)
                {
                    _Text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, denormalizedSizeX / _Text.rectTransform.localScale.x);
                    _Text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, denormalizedSizeY / _Text.rectTransform.localScale.y);
                }

                var currentRect = _Text.rectTransform.rect;
                var generationSettings = _Text.GetGenerationSettings(currentRect.size);
                generationSettings.resizeTextForBestFit = false;
                generationSettings.horizontalOverflow = HorizontalWrapMode.Overflow;
                generationSettings.verticalOverflow = VerticalWrapMode.Truncate;
                // Measured with wrapping and best fit off, so the values describe the text laid
                // out on a single line.
                var preferredNoWrapTextWidth = _Text.cachedTextGenerator.GetPreferredWidth(_Text.text, generationSettings);
                var preferredNoWrapTextHeight = _Text.cachedTextGenerator.GetPreferredHeight(_Text.text, generationSettings);

                if (ReferenceText != null)
                {
                    preferredNoWrapTextWidth = Mathf.Max(preferredNoWrapTextWidth, 
                        _Text.cachedTextGenerator.GetPreferredWidth(ReferenceText, generationSettings));
                }

                // The height that gives the rect the unwrapped text's aspect ratio at the current
                // width. A rect 200 wide with text measuring 400 × 40 gives 20. It only ever
                // shrinks the rect: a result at or above the current height leaves it unchanged.
                var heightScale = currentRect.width * preferredNoWrapTextHeight / preferredNoWrapTextWidth;

                if(heightScale < currentRect.height)
                {
                    _Text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightScale);
                }

                TextWithBounds textWithBounds = _Text as TextWithBounds;

                if(textWithBounds != null && CenterAmount != 0)
                {
                    Canvas.ForceUpdateCanvases();

                    var textAABBox = GetTextRect(textWithBounds);
                    // The world y of the middle of the anchor span, computed in the parent's local
                    // space and then transformed.
                    var anchorYInPixelsCoord = parentRTransform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(0, 
                        parentRect.yMin + _Text.rectTransform.anchorMin.y * parentRect.height + .5f * denormalizedSizeY, 0)).y;
                    // CenterAmount blends between no move and full centring. With the anchor
                    // middle at 300 and the text centre at 320, the offset is −20 at 1 and −10 at
                    // 0.5.
                    var yInPixelsCoordTarget = Mathf.Lerp(anchorYInPixelsCoord, textAABBox.center.y, CenterAmount);
                    var offset = new Vector3(0, anchorYInPixelsCoord - yInPixelsCoordTarget, 0);

                    _Text.rectTransform.position += offset;
                }

                // Stored after the resize, so the component's own changes do not trigger another
                // pass next frame; moving the position leaves the rect unchanged.
                _PreviousText = _Text.text;
                _PreviousRect = _Text.rectTransform.rect;
            }
        }

        private Rect GetTextRect(TextWithBounds aText)
        {
            var min = new Vector2(aText.Bounds.xMin, aText.Bounds.yMin);
            var max = new Vector2(aText.Bounds.xMax, aText.Bounds.yMax);

            min = aText.rectTransform.localToWorldMatrix.MultiplyPoint3x4(min);
            max = aText.rectTransform.localToWorldMatrix.MultiplyPoint3x4(max);

            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }
}
