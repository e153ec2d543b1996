/*
 * A button whose Show calls go through a required fade-transition component fetched in Awake, and
 * whose clicks tell the input controller that the Unity GUI used the mouse.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanex.UnityLib.Input;

namespace Alsanex.UnityLib.UI
{
    [RequireComponent( typeof( BaseFadeTransitionBehavior ) )]
    public class FadeButton : Button
    {
        BaseFadeTransitionBehavior _FadeBehaviour;

        public void Show(bool aDoShow, float aDuration = 0.3f, float aDelay = 0.125f)
        {
            if (aDoShow) _FadeBehaviour.Show(aDuration, aDelay);
            else _FadeBehaviour.Hide(aDuration, aDelay);
        }

        public void Show(bool aDoShow, bool aDoAnimate)
        {
            // Animating uses the defaults of 0.3 duration and 0.125 delay; otherwise both are
            // passed as zero.
            if (aDoAnimate) Show(aDoShow);
            else Show(aDoShow, 0f, 0f);
        }

        /// <summary>
        /// Deactivates the object at once, unlike Show(false), which fades.
        /// </summary>
        public void Hide() { this.gameObject.SetActive(false); }
        protected override void Awake()
        {
            base.Awake();
            // Show must not be called before Awake, since _FadeBehaviour is unset until here.
            _FadeBehaviour = GetComponent<BaseFadeTransitionBehavior>();
            onClick.AddListener(HandleClick);
        }
        private void HandleClick() { InputController.Instance.SetMouseUsedByUnityGUI(); }
    }
}
