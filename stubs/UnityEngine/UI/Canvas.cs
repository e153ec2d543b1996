// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup, RenderMode, ICanvasRaycastFilter): plain holders of
// the settings; ForceUpdateCanvases rebuilds the UI graphics that changed. Nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1;

        public static void ForceUpdateCanvases() { UI.Graphic.RebuildChanged(); }
    }

    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        public bool IsRaycastLocationValid(Vector2 aScreenPoint, Camera aEventCamera) { return blocksRaycasts; }
    }
}
