/*
 * An invisible raycast target that accepts only part of its rect: a wedge of FillAmount × 360
 * degrees centred on straight up from the rect centre. The direction is recomputed in OnEnable and
 * on each mesh rebuild, which the setter requests.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class RectangleSectionHitArea : Graphic, ICanvasRaycastFilter
    {
        [SerializeField] float _FillAmount = 1;

        RectTransform _RectTransform;
        Vector2 _ClipDirection;

        public float FillAmount
        {
            get { return _FillAmount; }
            set
            {
                if(!_FillAmount.Equals(value))
                {
                    _FillAmount = value;
                    SetVerticesDirty();
                }
            }
        }

        public bool IsRaycastLocationValid(Vector2 aScreenPoint, Camera aEventCamera)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_RectTransform, aScreenPoint, aEventCamera, out localPoint);

            var texturePoint = new Vector2(localPoint.x / _RectTransform.rect.width, localPoint.y / _RectTransform.rect.height) + _RectTransform.pivot - new Vector2(0.5f, 0.5f);
            // Positive when the point lies within FillAmount × 180 degrees of straight up.
            // FillAmount 0.5 gives direction (1, 0), so only points above the rect centre pass.
            return _ClipDirection.x * texturePoint.y - _ClipDirection.y * Mathf.Abs(texturePoint.x) > 0;
        }

        /// <summary>
        /// base.OnEnable is called here to register with the canvas. Then the rect and clip direction are set up.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            _RectTransform = GetComponent<RectTransform>();

            ValidateHitArea();
        }

        protected override void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            aVertexHelper.Clear();
            ValidateHitArea();
        }

        void ValidateHitArea()
        {
            _ClipDirection = new Vector2(Mathf.Sin(_FillAmount * Mathf.PI), Mathf.Cos(_FillAmount * Mathf.PI));
        }
    }
}
