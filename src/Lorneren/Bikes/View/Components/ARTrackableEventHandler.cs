/*
 * Turns the content under an AR tracking target on and off, and tells listeners when the target is
 * found or lost. When tracking is found or lost, the child renderers, colliders and canvases under
 * the base class's trackable are all enabled or all disabled. After that, the matching UnityEvent
 * fires with this handler and the trackable fetched in Awake.
 */
using UnityEngine;
using UnityEngine.Events;
using Vuforia;

namespace Lorneren.Bikes.View.Components
{
    public class ARTrackableEventHandler : DefaultTrackableEventHandler
    {
        /// <summary>
        /// Serializable so listeners can be wired in the Inspector; each call passes the handler
        /// and the trackable it watches.
        /// </summary>
        [System.Serializable] public class TargetEvent : UnityEvent<ARTrackableEventHandler, TrackableBehaviour> { }

        public TargetEvent OnTargetFound;
        public TargetEvent OnTargetLost;

        /// <summary>
        /// Fetched separately from the base class's mTrackableBehaviour, and it is the one passed
        /// to OnTargetFound and OnTargetLost listeners; GetComponent yields null when the same
        /// GameObject has no TrackableBehaviour.
        /// </summary>
        private TrackableBehaviour trackableBehaviour;

        void Awake()
        {
            trackableBehaviour = GetComponent<TrackableBehaviour>();
        }

        #region PROTECTED_METHODS

        protected override void OnTrackingFound()
        {
            // Unity's bool conversion treats a missing or destroyed trackable as false, so
            // toggling is skipped but the event below still fires.
            if (mTrackableBehaviour)
            {
                // Passing true includes inactive children, so components under disabled
                // GameObjects are switched too.
                var renderers = mTrackableBehaviour.GetComponentsInChildren<Renderer>(true);
                var colliders = mTrackableBehaviour.GetComponentsInChildren<Collider>(true);
                var canvas = mTrackableBehaviour.GetComponentsInChildren<Canvas>(true);

                // Enable rendering:
                foreach (var component in renderers)
                    component.enabled = true;

                // Enable colliders:
                foreach (var component in colliders)
                    component.enabled = true;

                // Enable canvas':
                foreach (var component in canvas)
                    component.enabled = true;
            }
            // The null check covers a handler added from code, where the event field was never
            // serialized.
            if (OnTargetFound != null)
                OnTargetFound.Invoke(this, trackableBehaviour);

        }


        protected override void OnTrackingLost()
        {
            // Mirrors OnTrackingFound: the same three component kinds, including inactive ones,
            // are disabled instead of enabled.
            if (mTrackableBehaviour)
            {
                var renderers = mTrackableBehaviour.GetComponentsInChildren<Renderer>(true);
                var colliders = mTrackableBehaviour.GetComponentsInChildren<Collider>(true);
                var canvas = mTrackableBehaviour.GetComponentsInChildren<Canvas>(true);

                // Disable rendering:
                foreach (var component in renderers)
                    component.enabled = false;

                // Disable colliders:
                foreach (var component in colliders)
                    component.enabled = false;

                // Disable canvas':
                foreach (var component in canvas)
                    component.enabled = false;
            }
            if (OnTargetLost != null)
                OnTargetLost.Invoke(this, trackableBehaviour);
        }

        #endregion // PROTECTED_METHODS
    }
}
