/*
 * Toggles a view's GameObject through OnHideComplete, which flips the object's active state. Hide
 * starts a named coroutine that waits the given delay and then flips the state. Show flips it at
 * once when the object is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alsanex.UnityLib.UI {
    public class BaseView:UIBehaviour {

        protected bool _IsVisible=false;

        public List<BaseView> Children {
            get {
                // A new list is built on every call; GetComponentsInChildren also returns this
                // object's own BaseView and, by default, skips inactive children.
                return new List<BaseView>(this.gameObject.GetComponentsInChildren<BaseView>());
            }
        }

        struct PauseParams {
            public float Delay;
        }

        public virtual void Show (float delay=0.0f) {
            
            // Cancels a pending delayed hide, so a Show issued during the delay keeps an active
            // object active.
            StopCoroutine("Pause");

            if(!this.gameObject.activeSelf) {
                OnHideComplete();
            }
        }

        public virtual void Hide (float delay=0.0f) {

            StopCoroutine("Pause");

            if(this.gameObject.activeSelf) {

                StartCoroutine("Pause",new PauseParams() 
                {
                    Delay=delay
                });
            }
        }

        private IEnumerator Pause(PauseParams aParams) {

            if(aParams.Delay>0f) {
                yield return new WaitForSeconds(aParams.Delay);
            }

            OnHideComplete ();
        }

        protected virtual void OnHideComplete() {

            if(this.gameObject.activeSelf) {
                this.gameObject.SetActive(false);
            } else {
                this.gameObject.SetActive(true);
            }

        }
        
    }
}
