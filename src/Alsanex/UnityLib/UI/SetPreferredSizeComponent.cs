/*
 * Every frame, in edit mode too, copies a reference RectTransform's current height and/or width
 * into this object's LayoutElement preferred size, so layout sees the reference's size as this
 * element's preference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    [RequireComponent(typeof(LayoutElement))]
    [ExecuteInEditMode]
    public class SetPreferredSizeComponent : MonoBehaviour
    {
        private LayoutElement _LayoutElement;
        public RectTransform ReferenceTransform;
        public bool MatchHeight;
        public bool MatchWidth;

        private void Start()
        {
            _LayoutElement = gameObject.GetComponent<LayoutElement>();
        }

        private void Update()
        {
            if (ReferenceTransform == null || _LayoutElement == null)
                return;

            if (MatchHeight)
            {
                var prefHeight = ReferenceTransform.rect.height;

                // Writes only when the value differs beyond float rounding, so an unchanged size
                // is never rewritten.
                if(!Mathf.Approximately(_LayoutElement.preferredHeight, prefHeight))
                {
                    _LayoutElement.preferredHeight = prefHeight;
                }
            }

            if (MatchWidth)
            {
                var prefWidth = ReferenceTransform.rect.width;

                if(!Mathf.Approximately(_LayoutElement.preferredWidth, prefWidth))
                {
                    _LayoutElement.preferredWidth = prefWidth;
                }
            }
        }
    }
}
