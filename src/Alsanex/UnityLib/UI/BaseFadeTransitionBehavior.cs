/*
 * Fades a CanvasGroup's alpha in or out with a coroutine so a UI element can be shown and hidden
 * smoothly. Show activates the GameObject and fades toward 1. Hide runs only when the object is
 * active in the hierarchy; it fades toward 0 and then, through OnHideComplete, deactivates the
 * object and raises Hidden. Both restart one coroutine started by name, so a new call cancels a
 * fade that is still running. Raycasts are switched off at the start of a fade-out and switched
 * back on only after a fade-in finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Alsanex.UnityLib.UI {

    [RequireComponent(typeof(CanvasGroup))]
    public class BaseFadeTransitionBehavior:UIBehaviour {

        protected CanvasGroup _CanvasGroup;
        /// <summary>
        /// Starts as true, so Visible reports true before any Show or Hide call.
        /// </summary>
        protected bool _IsVisible=true;
        protected bool _IsStarted = false;
        protected bool _DeactivateAtHide=true;
        protected bool _FadeEnabled=true;

        public float Alpha {

            get {
                if(_CanvasGroup!=null) {
                    return _CanvasGroup.alpha;
                }
                // Without a CanvasGroup the element counts as fully opaque, and writes to Alpha
                // are ignored.
                return 1.0f;
            }

            set {
                if(_CanvasGroup!=null) {
                    _CanvasGroup.alpha=value;
                }
            }
        }

        public bool Visible {
            get {
                return _IsVisible;
            }
        }

        struct FadeParams {
            public float Duration;
            public float StartDelay;
            public float EndDelay;
        }

        /*EVENTS*/
        public EventHandler Hidden;

        protected override void Awake() {
            _CanvasGroup = GetComponent<CanvasGroup>();
        }
        
        protected override void Start() {
            OnStart();
            _IsStarted = true;
        }

        public virtual void Show (float aDuration = 0.3f, float aStartDelay = 0f) {
			
			_IsVisible = true;

    		// Activation must come first, because Unity cannot start a coroutine on an inactive
    		// GameObject.
    		gameObject.SetActive (true);
            if(_FadeEnabled) {
                // Stopping by string works only because the coroutine is also started by the same
                // string name.
                StopCoroutine("Fade");
                StartCoroutine("Fade", new FadeParams()
                {
                    Duration = aDuration,
                    StartDelay = aStartDelay
                });
            }
		}

		public virtual void Hide (float aDuration = 0.3f, float aEndDelay = 0f) {

            // An inactive object cannot run the coroutine, so Hide then does nothing at all:
            // OnHideComplete is not called and Hidden is not raised.
            if (this.gameObject.activeInHierarchy) {
                _IsVisible = false;

                if(_FadeEnabled) {
                    StopCoroutine("Fade");
                    StartCoroutine("Fade", new FadeParams()
                    {
                        Duration = aDuration,
                        StartDelay = aEndDelay
                    });
                } else {
                    // With fading off, the hide completes at once and ignores the duration and
                    // delay.
                    OnHideComplete();
                }
            }
		}

        protected virtual void OnStart() {
            //to be overwritten
        }

        private IEnumerator Fade(FadeParams aParams) {

            // Lets a fade that is requested before Unity has called Start still run OnStart first.
            if (!_IsStarted) {
                Start();
            }
            
            if (_CanvasGroup == null) {
                yield break;
            }

            if (!_IsVisible) {
                _CanvasGroup.blocksRaycasts = false;
            }

            // Starts from the current alpha rather than 0 or 1, so reversing a half-finished fade
            // carries on from where it stopped.
            var theStartAlpha = _CanvasGroup.alpha;
            var theEndAlpha = _IsVisible?1.0f:0.0f;

            if (aParams.StartDelay > 0f) {
                yield return new WaitForSeconds(aParams.StartDelay);
            }

            // A negative duration falls back to 0.4 seconds; zero skips the loop and jumps
            // straight to the end alpha.
            var theDuration = aParams.Duration >= 0 ? aParams.Duration : 0.4f;
            for (var theTime=0f; theTime<theDuration; theTime+=Time.deltaTime) {
                // Example: start 0.5, end 1, duration 0.3; at 0.15 seconds the ratio is 0.5, and
                // SmoothStep gives 0.75.
                Alpha=Mathf.SmoothStep(theStartAlpha,theEndAlpha,Mathf.Clamp01(theTime/theDuration));
                yield return 0;
            }
            // Set explicitly because the loop exits before the ratio reaches 1.
            Alpha=theEndAlpha;

            if (aParams.EndDelay > 0f) {
                yield return new WaitForSeconds(aParams.EndDelay);
            }

            if (_IsVisible) {
                _CanvasGroup.blocksRaycasts = true;
            } else {
                OnHideComplete ();
            }
        }

        protected virtual void OnHideComplete() {
            if(_DeactivateAtHide) {
                this.gameObject.SetActive(false);
            }

            if(Hidden!=null) {
                Hidden(this, EventArgs.Empty);
            }
        }

    }
}
