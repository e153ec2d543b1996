// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect, LayoutElement, GridLayoutGroup, CanvasScaler, Outline):
// the settings the code reads and writes; layout is not recomputed (children keep the positions they are given).
// ScrollRect moves its content for a normalized position as Unity does, for content placed directly in the view.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public Vector2 velocity { get; set; }

        public virtual void StopMovement() { velocity = Vector2.zero; }

        private RectTransform ViewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        // 0 = content bottom at the view bottom, 1 = content top at the view top.
        public float verticalNormalizedPosition
        {
            get
            {
                var view = ViewRect.rect;
                var contentMin = content.localPosition.y + content.rect.yMin;
                var hidden = content.rect.height - view.height;
                if (hidden <= 0)
                    return view.yMin > contentMin ? 1 : 0;
                return (view.yMin - contentMin) / hidden;
            }
            set
            {
                var view = ViewRect.rect;
                var wantedMin = view.yMin - value * (content.rect.height - view.height);
                var delta = wantedMin - (content.localPosition.y + content.rect.yMin);
                var position = content.anchoredPosition;
                position.y += delta;
                content.anchoredPosition = position;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual float preferredWidth { get; set; } = -1;
        public virtual float preferredHeight { get; set; } = -1;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public int constraintCount { get; set; } = 2;
    }

    public class CanvasScaler : UIBehaviour { }

    public class Shadow : UIBehaviour { }

    public class Outline : Shadow { }
}
