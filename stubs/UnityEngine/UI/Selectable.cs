// Stand-in for the Unity engine (UnityEngine.UI.Selectable, Button, InputField, Dropdown): interactable state
// (with the CanvasGroups above), transition kind, target graphic; Button.onClick is a UnityEvent that callers
// (and tests, to click) invoke.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }

        protected override void Awake()
        {
            base.Awake();
            if (targetGraphic == null)
                targetGraphic = GetComponent<Graphic>();
        }

        // As in Unity: not interactable when a CanvasGroup on the way up (to one that ignores its parents) says so.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        private string _Text = "";

        public string text
        {
            get { return _Text; }
            set { _Text = value ?? ""; }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string aText) { text = aText; }

            public string text { get; set; }
        }

        private List<OptionData> _Options = new List<OptionData>();
        private int _Value;

        public List<OptionData> options
        {
            get { return _Options; }
            set { _Options = value; }
        }

        // As in Unity, held to the index of an option (0 when there are none).
        public int value
        {
            get { return _Value; }
            set { _Value = Math.Max(0, Math.Min(value, _Options.Count - 1)); }
        }
    }
}
