using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components
{
    /// <summary>
    /// Drives an Animator through the integer "TransitionTo": 1 shows, 0 hides.
    /// </summary>
    public class CloseButtonView : UIBehaviour
    {
        private Animator _Animator = null;
        /// <summary>
        /// Starts at -1 so the first Show or Hide always reaches the Animator.
        /// </summary>
        private float _CurrentState = -1;
        public BaseButtonBehavior.OnButtonClickType OnClick;

        public void Show()
        {
            TransitionTo(1);
        }

        public void Hide()
        {
            TransitionTo(0);
        }

        public void TransitionTo(int toState)
        {
            if (toState != this._CurrentState)
            {
                if (this._Animator == null) this._Animator = GetComponent<Animator>();
                // The state is recorded only when the Animator is active, so any call after it
                // becomes active still reaches it.
                this._CurrentState = this._Animator.isActiveAndEnabled ? toState : -1;
                if (this._Animator.isActiveAndEnabled) this._Animator.SetInteger("TransitionTo", toState);
            }
        }
    }
}
