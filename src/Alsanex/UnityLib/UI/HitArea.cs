/*
 * An invisible Graphic that listens for touch starts through InputController, in play mode only. A
 * touch inside its rect that passes Raycast, with BlockGestures set, marks the mouse as used by
 * Unity GUI. Update then repeats that each frame until no FingerGestures touches remain.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanex.UnityLib.UI
{
    public class HitArea : Graphic
    {
        private bool _IsBlockingGestures;
        public bool BlockGestures;

        protected override void OnPopulateMesh(VertexHelper aVertexHelper)
        {
            aVertexHelper.Clear();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (Application.isPlaying)
            {
                Input.InputController.Instance.BeginTouch.Add(HandleBeginTouch, 100);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Application.isPlaying)
            {
                Input.InputController.Instance.BeginTouch.Remove(HandleBeginTouch);
            }
        }

        private void Update()
        {
            // The flag drops once all touches end and stays false until a later qualifying touch
            // sets it again.
            _IsBlockingGestures = _IsBlockingGestures && FingerGestures.Touches.Count > 0;

            if (_IsBlockingGestures)
            {
                Input.InputController.Instance.SetMouseUsedByUnityGUI();
            }
        }

        void HandleBeginTouch(object aSender, Input.MonoTouchEventArgs aTouch)
        {
            if (BlockGestures && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, aTouch.Position) && Raycast(aTouch.Position, null))
            {
                Input.InputController.Instance.SetMouseUsedByUnityGUI();
                _IsBlockingGestures = true;
            }
        }
    }
}
