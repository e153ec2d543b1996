/*
 * Acts as an invisible raycast target shaped like a ring sector. The mesh is left empty, and
 * IsRaycastLocationValid accepts a screen point only when it lies between the two radii and within
 * the filled arc. ValidateHitArea caches the rotation and arc direction; it runs in Start and on
 * every mesh rebuild, so the setters mark the vertices dirty to refresh that cache.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class CircleSectionHitArea : Graphic, ICanvasRaycastFilter
    {
        [SerializeField] float _InnerRadius = 0.5f;
        [SerializeField] float _OuterRadius = 1;
        [SerializeField] float _FillAmount = 0.25f;
        [SerializeField] float _Rotation;

        RectTransform _RectTransform;
        Quaternion _RotationQuaternion;
        Vector2 _ClipDirection;

        public float InnerRadius
        {
            get { return _InnerRadius; }
            set 
            {
                if(!_InnerRadius.Equals(value))
                {
                    _InnerRadius = value;
                    SetVerticesDirty();
                }
            }
        }

        public float OuterRadius
        {
            get { return _OuterRadius; }
            set 
            {
                if (!_OuterRadius.Equals(value))
                {
                    _OuterRadius = value;
                    SetVerticesDirty();
                }
            }
        }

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

        public float Rotation
        {
            get { return _Rotation; }
            set
            {
                if (!_Rotation.Equals(value))
                {
                    _Rotation = value;
                    SetVerticesDirty();
                }
            }
        }

        public bool IsRaycastLocationValid(Vector2 aScreenPoint, Camera aEventCamera)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_RectTransform, aScreenPoint, aEventCamera, out localPoint);

            // Gives the point's offset from the rect centre in rect-size units, −0.5 to 0.5 inside
            // the rect. Dividing by 0.5 then makes the rect's edge radius 1.
            var texturePoint = new Vector2(localPoint.x / _RectTransform.rect.width, localPoint.y / _RectTransform.rect.height) 
                + _RectTransform.pivot - new Vector2(0.5f, 0.5f);

            var radius = texturePoint.magnitude / 0.5f;

            if (radius < InnerRadius || radius > OuterRadius)
                return false;

            // Turns the point back by Rotation, so the middle of the arc lies on +Y.
            texturePoint = (Vector2)(_RotationQuaternion * texturePoint);

            // With h = FillAmount × 180 degrees, this equals the radius times sin(h − |angle from
            // +Y|). It is positive when the point is within h of +Y on either side. For FillAmount
            // 0.25, h is 45: a point straight up passes and one 60 degrees off fails.
            return _ClipDirection.x * texturePoint.y - _ClipDirection.y * Mathf.Abs(texturePoint.x) > 0;
        }

        protected override void Start()
        {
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
            _RotationQuaternion = Quaternion.Euler(0, 0, 360 * _Rotation);
            _ClipDirection = new Vector2(Mathf.Sin(_FillAmount * Mathf.PI), Mathf.Cos(_FillAmount * Mathf.PI));
        }
    }
}
