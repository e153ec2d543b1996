/*
 * Holds scene-wide debug and feed switches on a MonoBehaviour, exposes the most recently
 * constructed instance through a static accessor, points the shared DebugLogger at Unity's console
 * on Awake, and defers a callback to the end of the current frame through a coroutine.
 */
using Alsanex.UnityLib.Utilities.Logging;
using UnityEngine;
using System.Collections;
using System;

namespace Lorneren.Core {
    public class CoreBehaviour : MonoBehaviour
    {
        public bool DebugLogs;
        public bool DebugLanguages;
        public bool ForceFallbackFeeds;
        public bool ForceStagingFeeds;

        /// <summary>
        /// Set from the constructor, so whichever instance was constructed last is the one Instance
        /// returns.
        /// </summary>
        private static CoreBehaviour _Instance;

        public static CoreBehaviour Instance
        {
            get { return _Instance; }
        }

        public CoreBehaviour()
        {
            _Instance = this;
        }

        // Use this for initialization
        void Awake()
        {
            InitializeLogger();
        }

        protected void InitializeLogger()
        {
            DebugLogger.LogTexts = DebugLogs;
            // ThrowErrors follows Debug.isDebugBuild, so it is true only in development builds and
            // in the editor.
            DebugLogger.ThrowErrors = Debug.isDebugBuild;
            DebugLogger.ThrowWarnings = false;
            DebugLogger.LogCallback = Debug.Log;
            DebugLogger.LogWarningCallback = Debug.LogWarning;
            DebugLogger.LogErrorCallback = Debug.LogError;
        }

        public void WaitOneFrame(System.Action cb) {
            this.StartCoroutine(OneFrame(cb));
        }

        /// <summary>
        /// Runs as a coroutine on this behaviour, so the callback is lost if the GameObject is
        /// deactivated or destroyed before the frame ends.
        /// </summary>
        private IEnumerator OneFrame(System.Action resolve) {
            yield return new WaitForEndOfFrame();
            resolve.Invoke();
        }
    }
}
