// Stand-in for the Vuforia Engine (namespace Vuforia), plain: initialisation succeeds when asked, there is no
// camera feed (no background texture) and a target is tracked only when the player or a test says the camera sees
// it (TrackableBehaviour.SetStatus).
using System;
using UnityEngine;

namespace Vuforia
{
    /// <summary>The component on the AR camera; Instance is the one that woke last, else the one in the scene.</summary>
    public class VuforiaBehaviour : MonoBehaviour
    {
        private static VuforiaBehaviour _Instance;

        public static VuforiaBehaviour Instance
        {
            get
            {
                if (_Instance == null) _Instance = FindObjectOfType<VuforiaBehaviour>();
                return _Instance;
            }
        }

        protected virtual void Awake()
        {
            _Instance = this;
        }
    }

    public class VuforiaRuntime
    {
        public enum InitState
        {
            NOT_INITIALIZED,
            INITIALIZED
        }

        public static VuforiaRuntime Instance { get; } = new VuforiaRuntime();

        public InitState InitializationState { get; private set; }

        public void InitVuforia()
        {
            InitializationState = InitState.INITIALIZED;
        }

        public void UnloadVuforia()
        {
            InitializationState = InitState.NOT_INITIALIZED;
        }
    }

    public class VuforiaManager
    {
        public static VuforiaManager Instance { get; } = new VuforiaManager();

        public bool Initialized
        {
            get { return VuforiaRuntime.Instance.InitializationState == VuforiaRuntime.InitState.INITIALIZED; }
        }
    }

    /// <summary>Keeps the callbacks; with no camera feed the video background never changes, so none is called.</summary>
    public class VuforiaARController
    {
        private Action _VideoBgConfigChanged;
        private Action _BackgroundTextureChanged;

        public static VuforiaARController Instance { get; } = new VuforiaARController();

        public void RegisterVideoBgConfigChangedCallback(Action callback) { _VideoBgConfigChanged += callback; }
        public void UnregisterVideoBgConfigChangedCallback(Action callback) { _VideoBgConfigChanged -= callback; }
        public void RegisterBackgroundTextureChangedCallback(Action callback) { _BackgroundTextureChanged += callback; }
        public void UnregisterBackgroundTextureChangedCallback(Action callback) { _BackgroundTextureChanged -= callback; }
    }

    public class VuforiaRenderer
    {
        public struct Vec2I
        {
            public int x;
            public int y;
        }

        public struct VideoTextureInfo
        {
            public Vec2I textureSize;
            public Vec2I imageSize;
        }

        public static VuforiaRenderer Instance { get; } = new VuforiaRenderer();

        /// <summary>No camera feed: null.</summary>
        public Texture VideoBackgroundTexture
        {
            get { return null; }
        }
    }

    public static class VuforiaRuntimeUtilities
    {
        public static ScreenOrientation ScreenOrientation
        {
            get { return Screen.orientation; }
        }

        public static bool IsPortraitOrientation
        {
            get { return Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown; }
        }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    /// <summary>A target; its status changes only through SetStatus, the tracker's part.</summary>
    public class TrackableBehaviour : MonoBehaviour
    {
        private readonly System.Collections.Generic.List<ITrackableEventHandler> _Handlers = new System.Collections.Generic.List<ITrackableEventHandler>();

        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { _Handlers.Add(handler); }

        /// <summary>The camera sees the target (TRACKED) or loses it (NO_POSE): the registered handlers are told.</summary>
        public void SetStatus(Status aStatus)
        {
            var thePrevious = CurrentStatus;
            CurrentStatus = aStatus;
            foreach (var theHandler in _Handlers.ToArray()) theHandler.OnTrackableStateChanged(thePrevious, aStatus);
        }

        public enum Status
        {
            NO_POSE,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        public struct StatusChangeResult
        {
        }
    }
}
