// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, the EventSystem (current one, selection,
// drag threshold), pointer event data and the handler interfaces. Pointer events are not raised from Input; a
// caller (test) hands PointerEventData to the handlers itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Gives UI behaviours empty lifecycle hooks, keeps enabled event systems in a static list
    /// whose first live entry is current, and carries pointer data for the handler interfaces.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _Systems = new List<EventSystem>();

        // The first enabled event system, as in Unity; destroyed ones are dropped.
        public static EventSystem current
        {
            get
            {
                _Systems.RemoveAll(s => s == null);
                return _Systems.Count > 0 ? _Systems[0] : null;
            }
        }

        public int pixelDragThreshold = 10;

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object; Unity also sends OnDeselect and OnSelect to the old and new
        /// selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject aSelected) { currentSelectedGameObject = aSelected; }

        protected override void OnEnable()
        {
            base.OnEnable();
            _Systems.Add(this);
        }

        protected override void OnDisable()
        {
            _Systems.Remove(this);
            base.OnDisable();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem aEventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem aEventSystem) : base(aEventSystem) { }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public Camera pressEventCamera { get; set; }
        public bool useDragThreshold { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
