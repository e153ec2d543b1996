/*
 * Moves one TextWithBounds so its drawn text lines up with another's, either on a chosen
 * horizontal edge or centre, or just below or above the target. Update reruns only when either
 * object's text or rect size changes. It forces a canvas update so both Bounds are current,
 * compares their world rectangles and shifts this text by the difference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class TextAlignComponent : MonoBehaviour
    {
        public enum HorizontalAlignMode : int
        {
            Left = 0,
            Center = 1,
            Right = 2,
            /// <summary>
            /// None matches no case below, so that axis is left unmoved.
            /// </summary>
            None = 3,
        }

        public enum VerticalAlignMode : int
        {
            None = 0,
            Bottom = 1,
            Top = 2,
        }

        private TextWithBounds _Text;
        private string _PreviousTargetText;
        private Rect _PreviousTargetRect;
        private string _PreviousText;
        private Rect _PreviousRect;

        public bool StretchToAnchorSize;
        public HorizontalAlignMode HorizontalAlignment;
        public VerticalAlignMode VerticalAlignment;
        public TextWithBounds TargetText;
        public Vector2 Offset;

        private void Start()
        {
            _Text = GetComponent<TextWithBounds>();
        }

        private void Update()
        {
            if (_Text == null || TargetText == null)
                return;

            // A change of position alone, on either object, does not trigger realignment.
            if (_PreviousText != _Text.text || !_PreviousRect.Equals(_Text.rectTransform.rect)
                || _PreviousTargetText != TargetText.text || !_PreviousTargetRect.Equals(TargetText.rectTransform.rect))
            {
                if(StretchToAnchorSize)
                {
                    var parentRTransform = _Text.rectTransform.parent as RectTransform;
                    var parentRect = parentRTransform.rect;
                    var denormalizedSizeX = (_Text.rectTransform.anchorMax.x - _Text.rectTransform.anchorMin.x) * parentRect.width;
                    var denormalizedSizeY = (_Text.rectTransform.anchorMax.y - _Text.rectTransform.anchorMin.y) * parentRect.height;

                    _Text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, denormalizedSizeX / _Text.rectTransform.localScale.x);
                    _Text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, denormalizedSizeY / _Text.rectTransform.localScale.y);
                }

                Canvas.ForceUpdateCanvases();

                var textRect = GetTextRect(_Text);
                var targetTextRect = GetTextRect(TargetText);
                var offset = Vector3.zero;

                switch(HorizontalAlignment)
                {
                    case HorizontalAlignMode.Left:
                        // Offset is in units of the font size used: Offset.x 0.5 at size 20 adds
                        // 10 to the shift.
                        offset.x = (targetTextRect.xMin - textRect.xMin) + Offset.x * _Text.cachedTextGenerator.fontSizeUsedForBestFit;
                        break;

                    case HorizontalAlignMode.Right:
                        offset.x = (targetTextRect.xMax - textRect.xMax) + Offset.x * _Text.cachedTextGenerator.fontSizeUsedForBestFit;
                        break;

                    case HorizontalAlignMode.Center:
                        // Centre alignment ignores Offset.
                        offset.x = (0.5f * (targetTextRect.xMin + targetTextRect.xMax - (textRect.xMin + textRect.xMax)));
                        break;
                }

                switch(VerticalAlignment)
                {
                    case VerticalAlignMode.Bottom:
                        // Bottom puts this text's top at the target's bottom, placing it below:
                        // target yMin 100 and text yMax 130 give −30 before Offset.
                        offset.y = (targetTextRect.yMin - textRect.yMax) + Offset.y * _Text.cachedTextGenerator.fontSizeUsedForBestFit;
                        break;

                    case VerticalAlignMode.Top:
                        // Top puts this text's bottom at the target's top, placing it above.
                        offset.y = (targetTextRect.yMax - textRect.yMin) + Offset.y * _Text.cachedTextGenerator.fontSizeUsedForBestFit;
                        break;
                }

                _Text.rectTransform.position += offset;

                // Saved after the move. Because the shift is recomputed from current bounds,
                // repeated passes do not accumulate.
                _PreviousText = _Text.text;
                _PreviousRect = _Text.rectTransform.rect;
                _PreviousTargetText = TargetText.text;
                _PreviousTargetRect = TargetText.rectTransform.rect;
            }
        }

        /// <summary>
        /// Treats Bounds as local coordinates of the text's RectTransform and converts its two
        /// corners to world space.
        /// </summary>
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
