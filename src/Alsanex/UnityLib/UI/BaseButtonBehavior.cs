/*
 * Wires a set of UI buttons so that a click on any of them reports that button's GameObject name
 * through the OnClick delegate. It also keeps the fade show and hide it inherits. On start, if no
 * buttons were assigned, it collects every Button under this object, inactive ones included, and
 * passes them to the Buttons setter. The setter detaches all listeners from the previous set
 * before attaching one listener per new button. Each click first tells the input controller that
 * the mouse was used by the GUI, and then invokes OnClick. Single buttons can be found by name and
 * switched on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanex.UnityLib.Input;

namespace Alsanex.UnityLib.UI {
    [RequireComponent (typeof(CanvasGroup))]
    public class BaseButtonBehavior:BaseFadeTransitionBehavior {

        public delegate void OnButtonClickType(string id);
        public OnButtonClickType OnClick;

        protected Button[] _Buttons;

        public Button[] Buttons {
            get {
                return _Buttons;
            }

            set {
                if (_Buttons != value) {

                    if (_Buttons != null) {
                        foreach (Button item in _Buttons) {
                            // RemoveAllListeners clears every runtime listener on the old buttons,
                            // including any added by other code, not just the ones this setter
                            // attached.
                            item.onClick.RemoveAllListeners();
                        }
                    }

                    _Buttons = value;

                    if (_Buttons != null) {
                        foreach (Button item in _Buttons) {

                            // Copied into a local on each pass so every lambda captures its own
                            // button's name; it is read now, so renaming the button later does not
                            // change the reported id.
                            var theName=item.name;

                            item.onClick.AddListener( () => {
                                HandleButtonClick(theName);
                            });
                        }
                    }

                    UpdateButtons(true);
                }
            }
        }

        protected override void OnStart() {
            base.OnStart();

            if(_Buttons==null) {
                InitButtons();
            }   
        }

        public virtual void InitButtons( ) {
            // The true argument includes buttons on inactive children, so buttons hidden at start
            // are still wired.
            Buttons=GetComponentsInChildren<Button>(true);
        }

        protected virtual Button getButtonByName(string aName) {

            if (_Buttons == null) {
                return null; 
            }

            foreach(var button in _Buttons) {
                // The first match wins; with duplicate names only the earliest button in the array
                // can be reached.
                if(button.name==aName) {
                    return button;
                }
            }

            return null;
        }

        protected virtual void SetButtonState(bool aState,string aName) {

            var button = getButtonByName(aName);
            if(button) {
                button.gameObject.SetActive(aState);
            }
        }

        protected virtual void UpdateButtons(bool aImmediate) {

            if (_Buttons == null) {
                return;
            }

        }

        protected virtual void HandleButtonClick(string aName) {
            InputController.Instance.SetMouseUsedByUnityGUI();
            if(OnClick!=null) {
                OnClick(aName);
            }
        }
    }
}
