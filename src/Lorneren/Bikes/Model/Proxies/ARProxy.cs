/*
 * Runs the Vuforia AR session as a PureMVC proxy and reports each stage through notifications.
 * OnRegister switches the Vuforia behaviour, the "Vuforia" container and the ground plane UI off,
 * and starts runtime initialisation early. The StartAR coroutine switches them back on and hooks
 * target events. It then waits for Vuforia to initialise, for 15 frames, and for a usable camera
 * projection before it marks the session started. StopAR undoes these steps, unloads Vuforia and
 * reports the seconds elapsed since StartTime. The target handlers swap listeners so that each
 * tracked target alternates between "ARMarkerFound" and "ARMarkerLost".
 */
using System;
using System.Collections;
using Lorneren.Bikes.View.Components;
using UnityEngine;
using Vuforia;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Model.Proxies
{
    public class ARProxy : Proxy
    {
        /// <summary>
        /// Name the proxy registers under in PureMVC, passed to the base constructor.
        /// </summary>
        public const string NAME = "ARProxy";

        /// <summary>
        /// Looked up by name once in OnRegister; StartAR shows it and StopAR hides it.
        /// </summary>
        private GameObject vuforiaContainer = null;

        /// <summary>
        /// Handlers collected by RegisterTrackables and kept so DeregisterTrackables can strip
        /// their listeners; null while AR is not running.
        /// </summary>
        private ARTrackableEventHandler[] _Targets;
        private TrackableBehaviour _ActiveTarget;
        /// <summary>
        /// Created on start only if absent and destroyed on stop, so each session gets a fresh
        /// texture.
        /// </summary>
        private Texture2D _CameraTexture;
        private VuforiaBehaviour _VuforiaBehaviour;
        private GroundPlaneUI _GroundPlaneUI;
        private Camera _Camera;
        /// <summary>
        /// Set only when StartAR's waits finish with Vuforia still enabled; cleared by StopAR.
        /// </summary>
        private bool _IsStarted;
        /// <summary>
        /// Reset whenever "ARStarted" is sent; StopAR subtracts it from the current time to report
        /// the session length.
        /// </summary>
        private DateTime StartTime = DateTime.Now;

        public bool IsMarkerFound
        {
            get { return _ActiveTarget != null; }
        }

        public bool IsStarted
        {
            get { return _IsStarted; }
        }

        public bool IsStarting
        {
            // True from the moment StartAR enables the behaviour until its waits complete; false
            // when no behaviour was found.
            get { return !_IsStarted && _VuforiaBehaviour != null && _VuforiaBehaviour.enabled; }
        }

        public Camera Camera
        {
            get { return _Camera; }
        }

        public Texture2D CameraTexture
        {
            get { return _CameraTexture; }
        }

        public ARProxy() : base(NAME) { }

        /// <summary>
        /// Prepares the scene when the proxy is registered, leaving all AR pieces inactive until
        /// StartAR is called.
        /// </summary>
        public override void OnRegister()
        {
            _VuforiaBehaviour = VuforiaBehaviour.Instance;
            if (_VuforiaBehaviour == null)
            {
                Debug.LogWarning("No VuforiaBehaviour found");
            }
            else
            {
                // Keeping the behaviour disabled keeps the camera off, and StartAR reads this flag
                // to decide whether a full start is needed.
                _VuforiaBehaviour.enabled = false;
                _Camera = _VuforiaBehaviour.GetComponentInChildren<Camera>();
                if(_Camera == null)
                {
                    Debug.LogWarning("No AR camera found");
                }
            }

            if (vuforiaContainer == null)
            {
                vuforiaContainer = GameObject.Find("Vuforia");
                vuforiaContainer.SetActive(false);
            }
            
            // The UI is looked up only if not already cached; StartAR repeats this lookup in case
            // it was absent here.
            if (_GroundPlaneUI == null)
            {
                _GroundPlaneUI = GameObject.FindObjectOfType<GroundPlaneUI>();
            }

            if (_GroundPlaneUI != null)
            {
                _GroundPlaneUI.gameObject.SetActive(false);
            }

            if (VuforiaRuntime.Instance.InitializationState == VuforiaRuntime.InitState.NOT_INITIALIZED)
            {
                // Initialize at Start to avoid delays when opening the AR view
                VuforiaRuntime.Instance.InitVuforia();
            }
        }

        /// <summary>
        /// Drops the target listeners when the proxy leaves the facade, whether or not StopAR ran
        /// first.
        /// </summary>
        public override void OnRemove()
        {
            DeregisterTrackables();
        }

        /// <summary>
        /// Coroutine that must be run by a MonoBehaviour; calling it again while a start is in
        /// progress only repeats the waits.
        /// </summary>
        public IEnumerator StartAR()
        {

            // The container is activated even when the behaviour is missing and the start fails
            // below.
            if (vuforiaContainer != null)
            {
                vuforiaContainer.SetActive(true);
            }

            // Without a behaviour nothing can start, so "ARFailed" is sent and the coroutine ends.
            if (_VuforiaBehaviour == null)
            {
                SendNotification("ARFailed");
                yield break;
            }

			// A fresh start happens only when the behaviour is disabled; if AR is already running,
			// the else branch only refreshes the timer and re-sends "ARStarted".
			if(!_VuforiaBehaviour.enabled)
			{
				SendNotification("ARStarting");

				RegisterTrackables();
				CreateRenderTextures();

				// StopAR unloads Vuforia, so a later start initializes it again.
				if (VuforiaRuntime.Instance.InitializationState == VuforiaRuntime.InitState.NOT_INITIALIZED)
				{
					VuforiaRuntime.Instance.InitVuforia();
				}

				// Both the object and the component are turned on, because StopAR turns both off.
				_VuforiaBehaviour.gameObject.SetActive( true );
				_VuforiaBehaviour.enabled = true;
                
				if (_GroundPlaneUI == null)
				{
					_GroundPlaneUI = GameObject.FindObjectOfType<GroundPlaneUI>();
				}

				if (_GroundPlaneUI != null)
				{
					_GroundPlaneUI.gameObject.SetActive(true);
				}
			}
			else if(_IsStarted)
			{
			    StartTime = DateTime.Now;
				SendNotification("ARStarted");
			}

			// Each wait loop also checks the enabled flag, so a StopAR during start-up ends the
			// waits and the session is never marked started.
			while(_VuforiaBehaviour.enabled && !VuforiaManager.Instance.Initialized)
			{
				yield return null;
			}

			//Wait some frames to let the camera pick up the changes in Vuforia
			int countdown = 15;

			// With countdown at 15, this loop yields 15 times, one frame each, unless AR is
			// stopped first.
			while(_VuforiaBehaviour.enabled && countdown > 0)
			{
				yield return null;
				countdown--;
			}

			//Wait until projectionMatrix.m11 is not the invalid value (float.epsilon)
			while(_VuforiaBehaviour.enabled && _Camera.projectionMatrix.m11 < 0.001f)
			{
				yield return null;
			}

			// Reached after a stop during start-up as well, in which case no "ARStarted" is sent.
			if (_VuforiaBehaviour.enabled)
			{
				_IsStarted = true;
				StartTime = DateTime.Now;
				SendNotification("ARStarted");
			}
        }

        /// <summary>
        /// "ARStopping" is sent even when nothing is running; the teardown and "ARStopped" only
        /// happen if the behaviour is enabled. For a session whose StartTime was 90 seconds ago,
        /// the "ARStopped" body is 90.0.
        /// </summary>
        public void StopAR()
        {
			SendNotification("ARStopping");

            if(_VuforiaBehaviour != null && _VuforiaBehaviour.enabled)
            {
                if (vuforiaContainer != null)
                {
                    vuforiaContainer.SetActive(false);
                }
                _VuforiaBehaviour.enabled = false;
                _VuforiaBehaviour.gameObject.SetActive( false );
                _GroundPlaneUI?.gameObject.SetActive(false);

                ReleaseRenderTextures();
                DeregisterTrackables();

                _IsStarted = false;
                TimeSpan elapsedTime = DateTime.Now - StartTime;

                VuforiaRuntime.Instance.UnloadVuforia();
                SendNotification("ARStopped", elapsedTime.TotalSeconds);
            }

        }

        public void ResetExtendedTracking()
        {
            if (_VuforiaBehaviour != null)
            {
                bool active = _VuforiaBehaviour.enabled;
            }           
        }

        private void OnTrackableStateChanged(TrackableBehaviour.StatusChangeResult obj)
        {
        }

        public void OnVideoBackgroundConfigChanged()
        {
        }

        /// <summary>
        /// Makes a zero-sized RGB565 texture with bilinear filtering and clamped wrapping, once per
        /// session.
        /// </summary>
        private void CreateRenderTextures()
        {
            if (_CameraTexture == null)
            {
                _CameraTexture = new Texture2D(0, 0, TextureFormat.RGB565, false);
                _CameraTexture.filterMode = FilterMode.Bilinear;
                _CameraTexture.wrapMode = TextureWrapMode.Clamp;
            }
        }

        /// <summary>
        /// Destroys the texture object and clears the field so the next start creates a new one.
        /// </summary>
        private void ReleaseRenderTextures()
        {
            if (_CameraTexture != null)
            {
                UnityEngine.Object.Destroy(_CameraTexture);
                _CameraTexture = null;
            }
        }

        /// <summary>
        /// Collects the handlers present in the scene at start time, listens for their found
        /// events, and hides any Renderer on their objects.
        /// </summary>
        private void RegisterTrackables()
        {
            _Targets = UnityEngine.Object.FindObjectsOfType(typeof(ARTrackableEventHandler)) as ARTrackableEventHandler[];

            foreach ( ARTrackableEventHandler target in _Targets )
            {
                target.OnTargetFound.AddListener(new UnityEngine.Events.UnityAction<ARTrackableEventHandler, TrackableBehaviour>(OnTargetFound));

                Renderer renderer = target.GetComponent< Renderer >();
                if(renderer != null)
                {
                    renderer.enabled = false;
                }
            }
        }

        /// <summary>
        /// Swaps this handler from listening for "found" to listening for "lost" before notifying
        /// with the tracked behaviour; RemoveAllListeners clears every listener on that event, not
        /// only this proxy's.
        /// </summary>
        private void OnTargetFound( ARTrackableEventHandler handler, TrackableBehaviour trackableBehaviour )
        {
            Debug.Log("Target found");
            // Remove onTargetFound listener
            handler.OnTargetFound.RemoveAllListeners();
            
            // Listen for OnTargetLost event instead
            handler.OnTargetLost.AddListener(new UnityEngine.Events.UnityAction<ARTrackableEventHandler, TrackableBehaviour>(OnTargetLost));

            SendNotification("ARMarkerFound", trackableBehaviour);
        }


        /// <summary>
        /// Mirror of OnTargetFound: it re-arms the found event so the same target can be found
        /// again after it is lost.
        /// </summary>
        private void OnTargetLost(ARTrackableEventHandler handler, TrackableBehaviour trackableBehaviour)
        {
            Debug.Log("Target lost");
            // Remove onTargetLost listener
            handler.OnTargetLost.RemoveAllListeners();
            // Listen for OnTargetFound event instead
            handler.OnTargetFound.AddListener(new UnityEngine.Events.UnityAction<ARTrackableEventHandler, TrackableBehaviour>(OnTargetFound));

            SendNotification("ARMarkerLost", trackableBehaviour);
        }

        /// <summary>
        /// The null check and the reset make a second call do nothing, so OnRemove after StopAR
        /// causes no repeat work.
        /// </summary>
        private void DeregisterTrackables()
        {
            if (_Targets != null)
            {
                foreach ( ARTrackableEventHandler target in _Targets )
                {
                    // The handler's own events, which hold this proxy's listeners.
                    target.OnTargetFound.RemoveAllListeners();
                    target.OnTargetLost.RemoveAllListeners();
                }
                _Targets = null;
            }
        }

        /// <summary>
        /// Only affects the ground plane UI cached earlier; no new lookup is made here.
        /// </summary>
        public void ShowUI()
        {
            if (_GroundPlaneUI != null)
            {
                _GroundPlaneUI.gameObject.SetActive(true);
            }
		}        

        public void HideUI()
        {
            if (_GroundPlaneUI != null)
            {
                _GroundPlaneUI.gameObject.SetActive(false);
            }
		}
    }
}
