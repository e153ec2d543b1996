// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform, RectTransformUtility): the hierarchy and
// its poses. Every transform is a RectTransform: a local position is the pivot's place in the parent's rect,
// kept as anchoredPosition (anchor point + offset) as Unity keeps it, so a plain 3D object with the default
// centred anchors and pivot under a centred parent simply has localPosition == anchoredPosition.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _Parent;
        [NonSerialized] internal List<Transform> _Children = new List<Transform>();
        internal Vector2 _AnchorMin = new Vector2(0.5f, 0.5f), _AnchorMax = new Vector2(0.5f, 0.5f), _Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 _AnchoredPosition, _SizeDelta = new Vector2(100f, 100f);
        internal float _Z;
        Quaternion _LocalRotation = Quaternion.identity;
        Vector3 _LocalScale = Vector3.one;

        public Transform parent { get { return _Parent; } set { SetParent(value, true); } }
        public int childCount { get { return _Children.Count; } }
        /// <summary>
        /// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException in this
        /// stub, where Unity throws a UnityException ("Transform child out of bounds").
        /// </summary>
        public Transform GetChild(int index) { return _Children[index]; }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _Parent) return;
            for (var theAncestor = parent; theAncestor != null; theAncestor = theAncestor._Parent)
                if (theAncestor == this) return;
            var thePosition = position;
            var theRotation = rotation;
            var theScale = lossyScale;
            bool theWasActive = gameObject.activeInHierarchy;
            _Parent?._Children.Remove(this);
            _Parent = parent;
            parent?._Children.Add(this);
            if (worldPositionStays) {
                position = thePosition;
                rotation = theRotation;
                var theParentScale = parent != null ? parent.lossyScale : Vector3.one;
                _LocalScale = new Vector3(Divide(theScale.x, theParentScale.x), Divide(theScale.y, theParentScale.y), Divide(theScale.z, theParentScale.z));
            }
            bool theIsActive = gameObject.activeInHierarchy;
            if (theIsActive && !theWasActive) gameObject.Activate();
            else if (theWasActive && !theIsActive) gameObject.Deactivate();
        }
        static float Divide(float a, float b) { return b == 0f ? a : a / b; }

        public void SetSiblingIndex(int index)
        {
            // A transform with no parent is left where it is in this stub, while Unity reorders it
            // among the root objects of its scene.
            if (_Parent == null) return;
            var theSiblings = _Parent._Children;
            theSiblings.Remove(this);
            theSiblings.Insert(Math.Max(0, Math.Min(index, theSiblings.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public bool IsChildOf(Transform parent)
        {
            for (var theTransform = this; theTransform != null; theTransform = theTransform._Parent)
                if (theTransform == parent) return true;
            return false;
        }

        // A path of child names separated by '/', inactive children included.
        public Transform Find(string n)
        {
            var theCurrent = this;
            foreach (var theName in n.Split('/')) {
                theCurrent = theCurrent._Children.Find(c => c.name == theName);
                if (theCurrent == null) return null;
            }
            return theCurrent;
        }

        // As Unity's own enumerator: by index, so removing children while looping skips some.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _Children.Count; i++) yield return _Children[i];
        }

        internal Rect ParentRect { get { return _Parent != null ? _Parent.LocalRect : new Rect(0f, 0f, 0f, 0f); } }
        internal Rect LocalRect
        {
            get {
                var theParent = ParentRect;
                float theWidth = theParent.width * (_AnchorMax.x - _AnchorMin.x) + _SizeDelta.x;
                float theHeight = theParent.height * (_AnchorMax.y - _AnchorMin.y) + _SizeDelta.y;
                return new Rect(-_Pivot.x * theWidth, -_Pivot.y * theHeight, theWidth, theHeight);
            }
        }
        internal Vector2 AnchorPoint
        {
            get {
                var theParent = ParentRect;
                return new Vector2(theParent.x + theParent.width * (_AnchorMin.x + (_AnchorMax.x - _AnchorMin.x) * _Pivot.x),
                                   theParent.y + theParent.height * (_AnchorMin.y + (_AnchorMax.y - _AnchorMin.y) * _Pivot.y));
            }
        }

        public Vector3 localPosition
        {
            get { var thePoint = AnchorPoint + _AnchoredPosition; return new Vector3(thePoint.x, thePoint.y, _Z); }
            set { _AnchoredPosition = new Vector2(value.x, value.y) - AnchorPoint; _Z = value.z; }
        }
        public Quaternion localRotation { get { return _LocalRotation; } set { _LocalRotation = Normalized(value); } }
        public Vector3 localScale { get { return _LocalScale; } set { _LocalScale = value; } }
        public Vector3 localEulerAngles { get { return _LocalRotation.eulerAngles; } set { _LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return _Parent != null ? _Parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = _Parent != null ? _Parent.InverseTransformPoint(value) : value; }
        }
        public Quaternion rotation
        {
            get { return _Parent != null ? _Parent.rotation * _LocalRotation : _LocalRotation; }
            set { _LocalRotation = _Parent != null ? Quaternion.Inverse(_Parent.rotation) * Normalized(value) : Normalized(value); }
        }
        // As Unity, a zero quaternion (default(Quaternion)) is taken as no rotation.
        static Quaternion Normalized(Quaternion q)
        {
            float theLength = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return theLength < 1e-6f ? Quaternion.identity : new Quaternion(q.x / theLength, q.y / theLength, q.z / theLength, q.w / theLength);
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This stub multiplies the scales axis by axis and ignores every rotation. Unity derives
        /// lossyScale from the whole world matrix, so the two differ under a rotated parent with
        /// non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get {
                if (_Parent == null) return _LocalScale;
                var theParent = _Parent.lossyScale;
                return new Vector3(theParent.x * _LocalScale.x, theParent.y * _LocalScale.y, theParent.z * _LocalScale.z);
            }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Matrix4x4 localToWorldMatrix
        {
            get {
                var theLocal = Matrix4x4.TRS(localPosition, _LocalRotation, _LocalScale);
                return _Parent != null ? _Parent.localToWorldMatrix * theLocal : theLocal;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var theScaled = new Vector3(position.x * _LocalScale.x, position.y * _LocalScale.y, position.z * _LocalScale.z);
            var theLocal = localPosition + _LocalRotation * theScaled;
            return _Parent != null ? _Parent.TransformPoint(theLocal) : theLocal;
        }
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var theLocal = (_Parent != null ? _Parent.InverseTransformPoint(position) : position) - localPosition;
            var theUnrotated = Quaternion.Inverse(_LocalRotation) * theLocal;
            return new Vector3(Divide(theUnrotated.x, _LocalScale.x), Divide(theUnrotated.y, _LocalScale.y), Divide(theUnrotated.z, _LocalScale.z));
        }

        public void Rotate(Vector3 axis, float angle) { _LocalRotation = _LocalRotation * Quaternion.AngleAxis(angle, axis); }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public Rect rect { get { return LocalRect; } }
        public Vector2 anchorMin { get { return _AnchorMin; } set { _AnchorMin = value; } }
        public Vector2 anchorMax { get { return _AnchorMax; } set { _AnchorMax = value; } }
        public Vector2 pivot { get { return _Pivot; } set { _Pivot = value; } }
        public Vector2 anchoredPosition { get { return _AnchoredPosition; } set { _AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return _SizeDelta; } set { _SizeDelta = value; } }
        public Vector2 offsetMin
        {
            get { return _AnchoredPosition - new Vector2(_SizeDelta.x * _Pivot.x, _SizeDelta.y * _Pivot.y); }
            set {
                var theOffset = value - offsetMin;
                _SizeDelta -= theOffset;
                _AnchoredPosition += new Vector2(theOffset.x * (1f - _Pivot.x), theOffset.y * (1f - _Pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return _AnchoredPosition + new Vector2(_SizeDelta.x * (1f - _Pivot.x), _SizeDelta.y * (1f - _Pivot.y)); }
            set {
                var theOffset = value - offsetMax;
                _SizeDelta += theOffset;
                _AnchoredPosition += new Vector2(theOffset.x * _Pivot.x, theOffset.y * _Pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var theParent = ParentRect;
            if (axis == Axis.Horizontal) _SizeDelta.x = size - theParent.width * (_AnchorMax.x - _AnchorMin.x);
            else _SizeDelta.y = size - theParent.height * (_AnchorMax.y - _AnchorMin.y);
        }
    }

    // Screen points are taken as world points in the rect's plane (what a screen-space-overlay canvas gives).
    public static class RectTransformUtility
    {
        /// <summary>
        /// This stub ignores cam and always returns true. Unity, given a camera, casts a ray from
        /// it through the screen point and returns false when that ray does not meet the rect's
        /// plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 theLocal;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out theLocal);
            return rect.rect.Contains(theLocal);
        }
        /// <summary>
        /// The camera is dropped here, so a point is tested as if the canvas were screen-space
        /// overlay. Unity would project the point through cam.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return RectangleContainsScreenPoint(rect, screenPoint);
        }
    }
}
