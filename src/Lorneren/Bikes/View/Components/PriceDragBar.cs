/*
 * Drives a two-handle price range slider. Handle x positions run from 0 to the HitArea width and
 * map linearly onto PriceRange. Pressing directly on a handle selects it, and dragging moves it
 * within the bar while keeping it at least 48 units from the other handle. UpdatePriceLabels then
 * turns both positions into prices rounded to 10-unit steps, writes the labels and raises
 * HasUpdatedFilter when the selection changed. SetSelectedPriceRange works the other way, placing
 * the handles from prices, with (0,0) meaning no filter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Lorneren.Bikes.Model;

namespace Lorneren.Bikes.View.Components 
{
    public class PriceDragBar : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        public Text MinPriceLabel;
        public Text MaxPriceLabel;
        public RectTransform MinPriceDrag;
        public RectTransform MaxPriceDrag;
        public RectTransform PriceBar;

        public RectTransform HitArea;

        /// <summary>
        /// x is the floor and y the ceiling of the mapping; every conversion divides by y - x, so y
        /// must be greater than x.
        /// </summary>
        public Vector2 PriceRange = new Vector2(50f, 2500f);
        /// <summary>
        /// (0,0) stands for "no filter", as stored by ResetFilter and accepted by
        /// SetSelectedPriceRange.
        /// </summary>
        public Vector2 PriceRangeSelected = new Vector2(0f, 0f);
        /// <summary>
        /// Set when a drag changes the rounded selection; cleared only by SetSelectedPriceRange, so
        /// a programmatic set does not count as a user change.
        /// </summary>
        public bool HasUpdatedFilter = false;

        private float PriceStepSize = 10f;

        private RectTransform _CurrentDragger;

        public void SetPriceRange(Vector2 aRange)
        {
            PriceRange = aRange;
        }

        public void SetSelectedPriceRange(Vector2 aRange)
        {
            // The exact pair (0,0) resets the handles to both ends and clears the selection.
            if (aRange.x == 0f && aRange.y == 0f) 
            {
                ResetFilter();  
            } 
            else 
            {
                // Out-of-range input is clamped: with a range of 50–2500, an input of (0, 3000)
                // becomes (50, 2500), and a y of 0 or a y below x also becomes 2500.
                if (aRange.x < PriceRange.x)
                {
                    aRange.x = PriceRange.x;
                }

                if (aRange.y == 0 || aRange.y < aRange.x || aRange.y > PriceRange.y)
                {                    
                    aRange.y = PriceRange.y;
                }

                this.PriceRangeSelected = aRange;                

                Rect aPriceBarRect = HitArea.rect;
                // Positions are measured from the range floor, as UpdatePriceLabels reads them.
                float aMinPriceBarPos = aPriceBarRect.width / (PriceRange.y - PriceRange.x) * (this.PriceRangeSelected.x - PriceRange.x);
                // Example: width 490 and range 50–2500 (a span of 2450): a selected minimum of 500
                // gives 490/2450*450 = 90.
                float aMaxPriceBarPos = aPriceBarRect.width / (PriceRange.y - PriceRange.x) * (this.PriceRangeSelected.y - PriceRange.x);

                ResetBars(new Vector2(aMinPriceBarPos, aMaxPriceBarPos));
            }   

            // The labels are derived back from the handle positions, and this overwrites
            // PriceRangeSelected with the rounded, snapped values.
            UpdatePriceLabels();
            HasUpdatedFilter = false;
        }

        public void ResetFilter()
        {
            // Handles go to both ends of the bar, but the stored selection becomes (0,0) rather
            // than the full range.
            ResetBars(new Vector2(0f, HitArea.rect.width));
            this.PriceRangeSelected = default(Vector2);
        }

        protected void ResetBars(Vector2 aVector)
        {
            MinPriceDrag.anchoredPosition = new Vector2(aVector.x, MinPriceDrag.anchoredPosition.y);
            MaxPriceDrag.anchoredPosition = new Vector2(aVector.y, MaxPriceDrag.anchoredPosition.y);

            PriceBar.anchoredPosition = new Vector2(MinPriceDrag.anchoredPosition.x, PriceBar.anchoredPosition.y);
            PriceBar.sizeDelta = new Vector2(MaxPriceDrag.anchoredPosition.x - MinPriceDrag.anchoredPosition.x, PriceBar.sizeDelta.y);
        }

        public void Dispose()
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // pointerEnter is the object under the pointer, so a drag starts only when the press
            // lands on a handle itself.
            if (MinPriceDrag.transform == eventData.pointerEnter.transform || MaxPriceDrag.transform == eventData.pointerEnter.transform)
            {
                _CurrentDragger = eventData.pointerEnter.transform as RectTransform;
                Drag(eventData.position);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Drags that did not start on a handle are ignored.
            if (_CurrentDragger == null) return;
            Drag(eventData.position);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _CurrentDragger = null;
        }

        private void Drag(Vector2 cursorPosition)
        {
            Vector2 aLocalCursor;
            // A null camera matches a Screen Space - Overlay canvas; points outside the conversion
            // are dropped.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(HitArea, cursorPosition, null, out aLocalCursor)) return;

            Rect aRect = HitArea.rect;
            // Measured from the rect's left edge and clamped to 0..width. With width 400 and rect
            // x -200, a local cursor at -300 maps to 0 and one at 50 maps to 250.
            float aNewX = Mathf.Clamp01((aLocalCursor.x - aRect.x) / aRect.width) * aRect.width;

            // The minimum handle can move no further right than the maximum handle's x minus 48,
            // and the maximum handle no further left than the minimum's x plus 48.
            const float aMinSpace = 48f;
            if (_CurrentDragger == MinPriceDrag) {
                aNewX = Mathf.Min(aNewX, MaxPriceDrag.anchoredPosition.x - aMinSpace);
            }
            if (_CurrentDragger == MaxPriceDrag) {
                aNewX = Mathf.Max(aNewX, MinPriceDrag.anchoredPosition.x + aMinSpace);
            }

            _CurrentDragger.anchoredPosition = new Vector2(aNewX, _CurrentDragger.anchoredPosition.y);

            PriceBar.anchoredPosition = new Vector2(MinPriceDrag.anchoredPosition.x, PriceBar.anchoredPosition.y);
            PriceBar.sizeDelta = new Vector2(MaxPriceDrag.anchoredPosition.x - MinPriceDrag.anchoredPosition.x, PriceBar.sizeDelta.y);

            UpdatePriceLabels();
        }

        private void UpdatePriceLabels()
        {
            Rect aRect = HitArea.rect;
            // The inverse of SetSelectedPriceRange: an x of 90 on a width of 490 with range
            // 50–2500 gives 90/490*2450+50 = 500.
            float minPrice = Mathf.Round(MinPriceDrag.anchoredPosition.x / aRect.width * (PriceRange.y - PriceRange.x) + PriceRange.x);
            float maxPrice = Mathf.Round(MaxPriceDrag.anchoredPosition.x / aRect.width * (PriceRange.y - PriceRange.x) + PriceRange.x);

            // move to closest stepsize
            minPrice = Mathf.Round(minPrice / PriceStepSize) * PriceStepSize;
            // Example: 513 becomes 51.3, rounds to 51, and gives 510.
            maxPrice = Mathf.Round(maxPrice / PriceStepSize) * PriceStepSize;

            // Values within one step of an end snap to that end. With a floor of 55, step rounding
            // gives 60, which is within 10, so 55 is shown.
            if (System.Math.Abs(minPrice - PriceRange.x) < PriceStepSize)
            {
                minPrice = PriceRange.x;
            }

            if (System.Math.Abs(maxPrice - PriceRange.y) < PriceStepSize)
            {
                maxPrice = PriceRange.y;
            }

            MinPriceLabel.text = LanguageUtilities.GetFormattedPrice(minPrice, false);
            MaxPriceLabel.text = LanguageUtilities.GetFormattedPrice(maxPrice, false);

            // This only raises the flag; it is never lowered here.
            if (this.PriceRangeSelected.x != minPrice || this.PriceRangeSelected.y != maxPrice)
            {
                HasUpdatedFilter = true;
            }

            this.PriceRangeSelected = new Vector2(minPrice, maxPrice);
        }
    }
}
