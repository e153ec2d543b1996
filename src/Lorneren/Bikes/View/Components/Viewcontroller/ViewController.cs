/*
 * Builds and runs the camera rig that shows the bike: two render cameras (a plain view and an AR
 * view) plus hidden interaction cameras that hold each camera controller's pose. The interaction
 * mode decides which controller is active. Each switch starts a CameraTransition coroutine from
 * the old pose to the new controller's pose. Every LateUpdate copies the controller poses onto
 * their cameras, then copies the transition pose (or, with no transition, the active pose) onto
 * both render cameras. The rendering mode picks the render camera through a CameraBlendComponent;
 * when render textures are supported, that camera draws into a supersampled scene texture that
 * gets a quarter-size blurred copy after each render. Awake must run before any mode setter or
 * public method because it creates every camera and controller those members use.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Alsanex.UnityLib.Input;
using System;
using Lorneren.Bikes.View.Enums;
using Lorneren.Bikes.View.Components.Cameras;
using Lorneren.Bikes.View.Components.Utils;
using Lorneren.Bikes.View.Components.ViewController;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components.Viewcontroller
{
    public class ViewController : MonoBehaviour
    {
        /// <summary>
        /// Layer left out of the AR render camera's culling mask, so objects on it are drawn only
        /// by the explore render camera.
        /// </summary>
        public const string LAYER_EXPLORE_ONLY = "ExploreOnly";

        //Bikes
        private GameObject _BikeInstance;
        /// <summary>
        /// Box around the bike used for framing distances, controller limits and the AR in-view
        /// test; only Awake sets it here.
        /// </summary>
        private Bounds _BikeBounds;

        //Rendering
        private RenderingMode _RenderingMode;
        private Camera _ExploreRenderCamera;
        private ARCamera _ARRenderCamera;

        //Interacion
        private InteractionMode _InteractionMode;
        private Camera _ExploreInteractionCamera;
        private Camera _FeatureInteractionCamera;
        private Camera _ConfigurationInteractionCamera;
        private Camera _ARInteractionCamera;

        //AR
        private Camera _ARCameraFeedCamera;

        //Cameras
        private OrbitCameraController _ExploreCameraController;
        private FeatureCameraController _FeatureCameraController;
        private ConfigurationCameraController _ConfigurationCameraController;
        private MarkerCameraController _ARMarkerCameraController;
        private GyroCameraController _ARGyroCameraController;
        /// <summary>
        /// Controller whose pose drives the render cameras when no transition runs; it starts as
        /// the explore controller and only TransitionToInteractionMode replaces it.
        /// </summary>
        private ICameraController _ActiveCameraController;

        //Blending
        private CameraBlendComponent _CameraBlendComponent;

        //Scene Info
        public RenderTexture _CameraFeedTexture;
        /// <summary>
        /// Target of the active render camera, sized in LateUpdate; it stays null when render
        /// textures are unsupported, and then the blur step does nothing.
        /// </summary>
        public RenderTexture _SceneTexture;
        private bool _RenderSceneToTexture;

        //Blur
        private BlurEffect _BlurEffect;
        private RenderTexture _BlurredSceneTexture;

        //AR Pan Stuff
        private float _PrevMinTargetDistance;
        /// <summary>
        /// Explore distance limits as last seen; Update compares them with the live limits to
        /// rescale the current distance when the range changes.
        /// </summary>
        private float _PrevMaxTargetDistance;
        private Canvas _ARCameraFeedRenderCanvas;
        private RawImage _ARCameraFeedRenderer;

        //Events
        private RawImage ARCameraRendererRawImage;
        public EventHandler ObjectWentOutOfView;
        public EventHandler SceneTextureChanged;
        public EventHandler SelectNextFeature;
        public EventHandler SelectPreviousFeature;
        public GestureHandler ExploreCameraGesture;
        public EventHandler DoubleTap;
        public EventHandler SingleTap;
        public Action<float> ConfigureExploreFractionChanged;

        /// <summary>
        /// Transition in flight, or null; while it is set, LateUpdate poses both render cameras
        /// from it instead of the active controller.
        /// </summary>
        private CameraTransition _CameraTransition;
        public EventHandler TransitionComplete;

        public RenderTexture SceneTexture
        {
            get { return _SceneTexture; }
        }

        public Camera TrackedCamera
        {
            get { return _ARMarkerCameraController.TrackedCamera; }
            // The same camera goes to both AR controllers, so marker tracking and the gyro video
            // background follow one device camera.
            set
            {
                _ARMarkerCameraController.TrackedCamera = value;
                _ARGyroCameraController.VideoBackgroundCamera = value;
            }
        }

        public Texture VideoTexture
        {
            get { return _ARRenderCamera.VideoTexture; }
            set { _ARRenderCamera.VideoTexture = value; }
        }

        public InteractionMode InteractionMode
        {
            set
            {
                // Setting the current mode again does nothing; use SetInteractionMode or
                // CenterView to re-enter a mode.
                if (_InteractionMode == value)
                    return;

                InteractionMode oldInteractionMode = _InteractionMode;
                _InteractionMode = value;

                // None only disables the current controller: there is no transition, and
                // _ActiveCameraController keeps pointing at the old controller.
                if (_InteractionMode == InteractionMode.None)
                {
                    _ActiveCameraController.Disable();
                }
                else
                {
                    // Enable acts on the controller that was active before the switch;
                    // TransitionToInteractionMode then makes the new one active, using the old
                    // controller's pose as the reference.
                    _ActiveCameraController.Enable ();
                    TransitionToInteractionMode(_InteractionMode, oldInteractionMode, _ActiveCameraController.CameraTransform);
                }
            }

            get
            {
                return _InteractionMode;
            }
        }

        /// <summary>
        /// Toggles only the current controller and stores nothing, so a later mode change can
        /// enable it again.
        /// </summary>
        public void EnableCameraController(bool aEnabled)
        {
            if (aEnabled)
            {
                _ActiveCameraController.Enable ();
            }
            else
            {
                _ActiveCameraController.Disable ();
            }
        }

        public RenderingMode RenderingMode
        {
            set
            {
                if (_RenderingMode == value)
                    return;

                RenderingMode oldRenderingMode = _RenderingMode;
                _RenderingMode = value;

                // Only a real change reaches here; GetRenderCamera throws for any value other than
                // Explore or AR.
                TransitionToRenderingMode(_RenderingMode, oldRenderingMode);
            }

            get
            {
                return _RenderingMode;
            }
        }
        
        public Camera ActiveRenderCamera
        {
            get { return GetActiveRenderCamera(); }
        }

        /// <summary>
        /// True only once the configuration controller has orbited all the way out, when its
        /// OrbitAmount, the value passed to ConfigureExploreFractionChanged, reaches 1.
        /// </summary>
        public bool IsConfigureExploreMode
        {
            get { return InteractionMode == InteractionMode.Configuration && _ConfigurationCameraController.OrbitAmount >= 1.0f; }
        }

        public CameraTransform ActiveCameraTransform
        {
            get 
            {
                if (_ActiveCameraController == null) {
                    return null;
                }

                return _ActiveCameraController.CameraTransform; 
            }
        }

        public GameObject BikeInstance
        {
            set
            {
                _BikeInstance = value;
                // Applies the AR lighting textures at once if they exist; if they are created
                // later, HandleLightingTexturesCreated applies them then.
                AssignARLightingTextures();
            }
        }
        public void CenterView() 
        {
            // Only in the AR modes, the current mode is re-entered from itself; for ARGyro this
            // zeroes the object position and recenters the gyro view, and the transition is
            // flagged to apply target changes to its source.
            if (InteractionMode == InteractionMode.ARGyro || InteractionMode == InteractionMode.ARMarker) {
                TransitionToInteractionMode (_InteractionMode, _InteractionMode, _ActiveCameraController.CameraTransform);
            }
        }

        /// <summary>
        /// Unlike the InteractionMode setter, this has no early return for an unchanged mode and
        /// lets the caller supply the reference pose for the new controller.
        /// </summary>
        public void SetInteractionMode(InteractionMode aInteractionMode, CameraTransform aCameraTransform = null)
        {
            InteractionMode oldInteractionMode = _InteractionMode;
            _InteractionMode = aInteractionMode;

            if (_InteractionMode == InteractionMode.None)
            {
                _ActiveCameraController.Disable();
            }
            else
            {
                _ActiveCameraController.Enable ();
                TransitionToInteractionMode(_InteractionMode, oldInteractionMode, aCameraTransform);
            }
        }

        /// <summary>
        /// The false argument to SetQualityLevel skips expensive changes such as anti-aliasing,
        /// which Unity then does not apply right away.
        /// </summary>
        public void SetQuality(int level)
        {
            QualitySettings.SetQualityLevel(level, false); 
        }

        private void Awake()
        {
            // Caps the shader LOD used in rendering, with a lower cap on OpenGL ES 2 devices.
            Shader.globalMaximumLOD = SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLES2 ? 250 : 350;
            Shader.EnableKeyword("SSAA_ON");

            // When false, no scene texture is made, the cameras draw straight to the screen and
            // the blurred texture is never produced.
            _RenderSceneToTexture = SystemInfo.supportsRenderTextures;
            _BlurEffect = new BlurEffect();
            _BlurEffect.Iterations = 4;
            _BlurEffect.Spread = 1.0f;

            //Default the bike bounds
            _BikeBounds = new Bounds(new Vector3(0, 0.65f, 0), new Vector3(2.2f, 1.3f, 0.7f));

            // Rendering-mode changes blend between the render cameras through this component, and
            // its ActiveCamera takes precedence in GetActiveRenderCamera.
            _CameraBlendComponent = gameObject.AddComponent<CameraBlendComponent>();

            _ExploreRenderCamera = new GameObject("ExploreRenderCamera").AddComponent<Camera>();
            _ExploreRenderCamera.clearFlags = CameraClearFlags.SolidColor;
            _ExploreRenderCamera.transform.parent = transform;
            _ExploreRenderCamera.gameObject.AddComponent<TextureOverlayComponent>();
            _ExploreRenderCamera.gameObject.AddComponent<CameraRenderedEventComponent>().CameraRendered += HandleCameraRendered;
            // Needs a camera tagged MainCamera in the scene when Awake runs, because Camera.main
            // is dereferenced here.
            _ExploreRenderCamera.backgroundColor = Camera.main.backgroundColor;

            _ARRenderCamera = new GameObject("ARRenderCamera").AddComponent<ARCamera>();
            _ARRenderCamera.transform.parent = transform;
            _ARRenderCamera.gameObject.SetActive(false);
            _ARRenderCamera.Camera.farClipPlane = 2000;
            _ARRenderCamera.Camera.backgroundColor = Color.black;
            // Hides the explore-only layer from the AR view.
            _ARRenderCamera.Camera.cullingMask = ~LayerMask.GetMask(new string[] {LAYER_EXPLORE_ONLY});;
            _ARRenderCamera.Camera.gameObject.AddComponent<TextureOverlayComponent>();
            _ARRenderCamera.Camera.gameObject.AddComponent<CameraRenderedEventComponent>().CameraRendered += HandleCameraRendered;
            // The lighting textures may appear after the bike is assigned, so they are assigned to
            // the bike's materials again when created.
            _ARRenderCamera.LightingTexturesCreated += HandleLightingTexturesCreated;

            // A scene object with this name, if present, is parented to the explore render camera
            // so its lights move with the view.
            GameObject directionalLights = GameObject.Find("CameraDirectionalLights");
            if (directionalLights != null)
            {
                directionalLights.transform.SetParent(_ExploreRenderCamera.transform);
                directionalLights.transform.localPosition = new Vector3();
                directionalLights.transform.localScale = new Vector3();
            }

            _ExploreInteractionCamera = new GameObject("ExploreInteractionCamera").AddComponent<Camera>();
            _ExploreInteractionCamera.transform.parent = transform;
            // Interaction cameras are disabled so they never render; they only carry a pose and
            // aspect for their controller, and they feed the AR in-view test.
            _ExploreInteractionCamera.enabled = false;
            _ExploreCameraController = _ExploreInteractionCamera.gameObject.AddComponent<OrbitCameraController>();
            _ExploreCameraController.OnGesture += HandleExploreGesture;
            // Explore is the starting controller, and its GameObject, unlike the other interaction
            // cameras, is left active.
            _ActiveCameraController = _ExploreCameraController;

            _FeatureInteractionCamera = new GameObject("FeatureInteractionCamera").AddComponent<Camera>();
            _FeatureInteractionCamera.transform.parent = transform;
            _FeatureInteractionCamera.enabled = false;
            _FeatureCameraController = _FeatureInteractionCamera.gameObject.AddComponent<FeatureCameraController>();
            _FeatureCameraController.SelectNext += HandleSelectNextFeature;
            _FeatureCameraController.SelectPrevious += HandleSelectPreviousFeature;
            _FeatureInteractionCamera.gameObject.SetActive(false);

            _ConfigurationInteractionCamera = new GameObject("ConfigurationInteractionCamera").AddComponent<Camera>();
            _ConfigurationInteractionCamera.transform.parent = transform;
            _ConfigurationInteractionCamera.enabled = false;
            _ConfigurationCameraController = _ConfigurationInteractionCamera.gameObject.AddComponent<ConfigurationCameraController>();
			_ConfigurationCameraController.gameObject.SetActive (false);
            _ConfigurationCameraController.OrbitAmountChanged += HandleOrbitAmountChanged;

            _ARInteractionCamera = new GameObject("ARInteractionCamera").AddComponent<Camera>();
            _ARInteractionCamera.transform.parent = transform;
            _ARInteractionCamera.enabled = false;
            // When the AR interaction camera stops moving, HandleARCameraSteady checks whether the
            // bike is still in view.
            _ARInteractionCamera.gameObject.AddComponent<DetectCameraMovementComponent>().CameraSteady += HandleARCameraSteady;
            // Both AR controllers share one camera and start disabled; a transition enables the
            // one needed, and a finished transition disables whichever is unused.
            _ARMarkerCameraController = _ARInteractionCamera.gameObject.AddComponent<MarkerCameraController>();
            _ARMarkerCameraController.enabled = false;
            _ARGyroCameraController = _ARInteractionCamera.gameObject.AddComponent<GyroCameraController>();
            _ARGyroCameraController.enabled = false;
            _ARInteractionCamera.gameObject.SetActive(false);

            // Register for the video background ready callback to get notifications
            // when Vuforia's video background configuration has changed
            Vuforia.VuforiaARController.Instance.RegisterVideoBgConfigChangedCallback(OnVideoBackgroundConfigChanged);

            // Register for the video background ready callback to get notifications
            // when Vuforia's video background texture has changed
            Vuforia.VuforiaARController.Instance.RegisterBackgroundTextureChangedCallback(OnBackgroundTextureChanged);

            // Gives every controller the bike bounds and a default pose; this comes last because
            // ResetCameraController compares against controller fields that must all exist first.
            ResetCameraController(_ExploreCameraController);
            ResetCameraController(_FeatureCameraController);
            ResetCameraController(_ConfigurationCameraController);
            ResetCameraController(_ARMarkerCameraController);
            ResetCameraController(_ARGyroCameraController);
        }

        /// <summary>
        /// Removes the same two callbacks registered in Awake.
        /// </summary>
        private void OnDestroy()
        {
            // Unregister for the video background ready callback to get notifications
            // when Vuforia's video background configuration has changed
            Vuforia.VuforiaARController.Instance.UnregisterVideoBgConfigChangedCallback(OnVideoBackgroundConfigChanged);

            // Unregister for the video background ready callback to get notifications
            // when Vuforia's video background texture has changed
            Vuforia.VuforiaARController.Instance.UnregisterBackgroundTextureChangedCallback(OnBackgroundTextureChanged);
        }

        /// <summary>
        /// Only logs the change.
        /// </summary>
        public void OnVideoBackgroundConfigChanged()
        {
            Debug.Log("OnVideoBackgroundConfigChanged");
        }

        /// <summary>
        /// Moves the AR background plane under the AR render camera on the UI layer, then passes
        /// the new video background texture to the AR camera.
        /// </summary>
        private void OnBackgroundTextureChanged()
        {
            Debug.Log("OnBackgroundTextureChanged");

            GameObject backgroundPlane = GameObject.Find("BackgroundPlane");
            if (backgroundPlane != null)
            {
                backgroundPlane.transform.SetParent(_ARRenderCamera.transform);

                Vector3 pos = backgroundPlane.transform.localPosition;

                backgroundPlane.layer = LayerMask.NameToLayer("UI");
                // A positive local z keeps the plane on the camera's forward side, where it can be
                // seen.
                pos.z = Math.Abs(pos.z);

                backgroundPlane.transform.localPosition = pos;
            }

            VideoTexture = Vuforia.VuforiaRenderer.Instance.VideoBackgroundTexture;
        }

        /// <summary>
        /// Taps are handled only while this component is enabled, and the handler is removed again
        /// in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            InputController.Instance.Tap += HandleTap;
        }

        private void OnDisable()
        {
            InputController.Instance.Tap -= HandleTap;
        }

        /// <summary>
        /// Keeps the explore distance at the same relative place in its range when the controller's
        /// limits change; an ApplicationException here is logged instead of stopping the frame.
        /// </summary>
        private void Update()
        {
            try {
                if (!_ExploreCameraController.enabled || _ExploreCameraController.CameraTransform == null)
                    return;

                // Only a change in the maximum is detected; the minimum is refreshed along with
                // it.
                if (_PrevMaxTargetDistance != _ExploreCameraController.MaxTargetDistance)
                {
                    // Example: old range 2 to 6 with distance 4 gives alpha 0.5; if the new range
                    // is 3 to 9, the distance becomes 3 + 0.5 × 6 = 6.
                    var alpha = (_ExploreCameraController.CameraTransform.TargetDistance - _PrevMinTargetDistance) / (_PrevMaxTargetDistance - _PrevMinTargetDistance);
                    _PrevMaxTargetDistance = _ExploreCameraController.MaxTargetDistance;
                    _PrevMinTargetDistance = _ExploreCameraController.MinTargetDistance;
                    _ExploreCameraController.CameraTransform.TargetDistance = _PrevMinTargetDistance + alpha * (_PrevMaxTargetDistance - _PrevMinTargetDistance);
                }
            } catch(ApplicationException ex) {
                Debug.LogWarning (ex.Message);
            }
        }

        /// <summary>
        /// Runs after the controllers' Update, so the poses copied here are the ones for this
        /// frame; interaction cameras are posed before the render cameras.
        /// </summary>
        private void LateUpdate()
        {
            SynchronizeCamera(_ExploreInteractionCamera, _ExploreCameraController.CameraTransform);
            SynchronizeCamera(_FeatureInteractionCamera, _FeatureCameraController.CameraTransform);
            SynchronizeCamera(_ConfigurationInteractionCamera, _ConfigurationCameraController.CameraTransform);

            // The AR interaction camera follows the marker controller only when it is active, and
            // the gyro controller otherwise.
            if (_ActiveCameraController == _ARMarkerCameraController)
            {
                SynchronizeCamera(_ARInteractionCamera, _ARMarkerCameraController.CameraTransform);
            }
            else
                SynchronizeCamera(_ARInteractionCamera, _ARGyroCameraController.CameraTransform);
            // Copying aspects keeps each interaction camera's projection, used by the controllers
            // and the AR in-view test, matched to its render camera.
            _ARInteractionCamera.aspect = _ARRenderCamera.Camera.aspect;
            _ExploreInteractionCamera.aspect = _FeatureInteractionCamera.aspect = _ConfigurationInteractionCamera.aspect = _ExploreRenderCamera.aspect;
            // Both render cameras are always posed, so either one is ready when the rendering mode
            // blends to it; the true argument also applies the object transform.
            if (_CameraTransition != null)
            {
                SynchronizeCamera(_ExploreRenderCamera, _CameraTransition, true);
                SynchronizeCamera(_ARRenderCamera.Camera, _CameraTransition, true);
            }
            else
            {
                SynchronizeCamera(_ExploreRenderCamera, _ActiveCameraController.CameraTransform, true);
                SynchronizeCamera(_ARRenderCamera.Camera, _ActiveCameraController.CameraTransform, true);
            }

            if (_RenderSceneToTexture)
            {
                Camera renderCamera = GetActiveRenderCamera();

                var supersamplingScale = 2.0f;

                supersamplingScale = 1.5f;

                // Example: a 1920×1080 screen at scale 1.5 gives a 2880×1620 texture.
                int textureWidth = (int)Math.Round(Screen.width * supersamplingScale);
                int textureHeight = (int)Math.Round(Screen.height * supersamplingScale);
                // The texture is rebuilt only on first use or when the screen size changes.
                if (_SceneTexture == null || _SceneTexture.width != textureWidth || _SceneTexture.height != textureHeight)
                {
                    // The camera is detached before the texture is released and resized, then
                    // reattached, and ResetAspect makes the camera take its aspect from the new
                    // size.
                    renderCamera.targetTexture = null;
                    if (_SceneTexture != null)
                    {
                        // An existing texture is resized in place, so listeners and materials keep
                        // the same RenderTexture object.
                        _SceneTexture.Release();
                        _SceneTexture.width = textureWidth;
                        _SceneTexture.height = textureHeight;
                    }
                    else
                    {
                        // 24 is the depth-buffer bit count.
                        _SceneTexture = new RenderTexture(textureWidth, textureHeight, 24);
                    }
                    renderCamera.targetTexture = _SceneTexture;
                    renderCamera.ResetAspect();

                    // Shaders read the scene through the global _SceneTex, and SceneTextureChanged
                    // tells listeners the size changed.
                    Shader.SetGlobalTexture("_SceneTex", _SceneTexture);

                    if (SceneTextureChanged != null)
                        SceneTextureChanged(this, EventArgs.Empty);
                }
                else if (renderCamera.targetTexture != _SceneTexture)
                {
                    renderCamera.targetTexture = _SceneTexture;
                    renderCamera.ResetAspect();
                }
            }
        }

        /// <summary>
        /// A null pose is skipped, so the camera keeps its last pose.
        /// </summary>
        private void SynchronizeCamera(Camera aCamera, CameraTransform aCameraTransform, bool aIncludeObjectTransform = false)
        {
            if (aCameraTransform != null)
                aCameraTransform.ApplyTo(aCamera, aIncludeObjectTransform);
        }

        private void ResetCameraController(ICameraController aCameraController, CameraTransform aReferenceCameraTransform = null)
        {
            // With no reference, the default pose is used, with orbit framing only for the explore
            // controller and a screen scale of 0.9; with a reference, a new CameraTransform is
            // built from it rather than stored directly.
            var cameraTransform = aReferenceCameraTransform == null ? DefaultCameraTransform(aCameraController == _ExploreCameraController, 0.9f) : new CameraTransform(aReferenceCameraTransform);
            aCameraController.Bounds = _BikeBounds;
            aCameraController.CameraTransform = cameraTransform;
            // The configuration controller also gets the full-screen orbit pose as its reference
            // orbit.
            if (aCameraController == _ConfigurationCameraController)
                _ConfigurationCameraController.ReferenceOrbitTransform = DefaultCameraTransform(true);

            // Resetting the explore controller can change its limits, so Update's stored range is
            // re-seeded here to avoid a false rescale.
            if (aCameraController == _ExploreCameraController)
            {
                _PrevMaxTargetDistance = _ExploreCameraController.MaxTargetDistance;
                _PrevMinTargetDistance = _ExploreCameraController.MinTargetDistance;
            }
        }

        /// <summary>
        /// Builds a pose aimed at the bike's centre, with a distance fitted to the screen at a 35°
        /// field of view and fixed pitch, yaw and near plane.
        /// </summary>
        public CameraTransform DefaultCameraTransform(bool aIsOrbitCamera, float aScreenScale = 1.0f)
        {
            CameraTransform cameraTransform = new CameraTransform();
            cameraTransform.Target = _BikeBounds.center;
            cameraTransform.TargetDistance = GetTargetDistance(35.0f, aScreenScale);
            cameraTransform.FieldOfView = 35.0f;
            cameraTransform.Pitch = 3.370f;
            cameraTransform.Yaw = 218.0f;
            cameraTransform.Near = 0.05f;
            cameraTransform.ObjectPosition = Vector3.zero;
            cameraTransform.ObjectRotation = Quaternion.identity;
            // For non-orbit cameras the camera keeps its fitted position, but its target moves to
            // 2 units ahead along the view direction.
            if (aIsOrbitCamera == false)
                SetTargetDistance(cameraTransform, 2.0f);
            return cameraTransform;
        }

        /// <summary>
        /// An active camera reported by the blend wins; otherwise the explore render camera is used
        /// unless it is inactive, and then the AR camera is used.
        /// </summary>
        private Camera GetActiveRenderCamera()
        {
            if (_CameraBlendComponent != null && _CameraBlendComponent.ActiveCamera != null)
                return _CameraBlendComponent.ActiveCamera;
            return !_ExploreRenderCamera.isActiveAndEnabled ? _ARRenderCamera.Camera : _ExploreRenderCamera;
        }

        /// <summary>
        /// Puts the AR lighting textures into the bike's materials; index 8 is read directly, so
        /// LightingTextures must hold at least nine entries.
        /// </summary>
        private void AssignARLightingTextures()
        {
            // Any missing piece skips the work; the bike setter and the lighting-created event
            // each call this again later.
            if (_BikeInstance == null || _ARRenderCamera == null || _ARRenderCamera.LightingTextures == null)
                return;
            RenderTexture[] lightingTextures = _ARRenderCamera.LightingTextures;
            // Includes inactive children; changing shared materials affects every renderer that
            // uses them.
            Renderer[] renderers = _BikeInstance.GetComponentsInChildren<MeshRenderer>(true);
            foreach (var renderer in renderers)
            {
                Material[] sharedMaterials = renderer.sharedMaterials;
                foreach (var material in sharedMaterials)
                {
                    if (material != null)
                    {
                        material.SetTexture("_ARLightingTex", lightingTextures[8]);
                        if (material.HasProperty("_ReflectionLod"))
                        {
                            // The material's LOD float is rounded and clamped to 0 to 8 to pick a
                            // texture; for example, 2.6 picks index 3 and 12 picks index 8.
                            int lod = Mathf.Clamp(Mathf.RoundToInt(material.GetFloat("_ReflectionLod")), 0, 8);
                            material.SetTexture("_ARReflectionTex", lightingTextures[lod]);
                        }
                        if (material.HasProperty("_BaseReflectionLod"))
                        {
                            int lod2 = Mathf.Clamp(Mathf.RoundToInt(material.GetFloat("_BaseReflectionLod")), 0, 8);
                            material.SetTexture("_ARBaseReflectionTex", lightingTextures[lod2]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes explore gestures on with the controller as sender, unchanged.
        /// </summary>
        private void HandleExploreGesture(object sender, MonoTouchEventArgs evtArgs, string type)
        {
            if (ExploreCameraGesture != null)
                ExploreCameraGesture(sender, evtArgs, type);
        }

        /// <summary>
        /// Builds an object-to-clip matrix from the AR interaction camera and the active pose's
        /// object position and rotation, then tests the bike bounds against the frustum in object
        /// space.
        /// </summary>
        private void HandleARCameraSteady(object aSender, EventArgs aEventArgs)
        {
            var viewMatrix = _ARInteractionCamera.worldToCameraMatrix;
            var projectionMatrix = _ARInteractionCamera.projectionMatrix;
            var cameraTransform = _ActiveCameraController.CameraTransform;
            var objectMatrix = Matrix4x4.TRS(cameraTransform.ObjectPosition, cameraTransform.ObjectRotation, Vector3.one);
            var objectToProjectionMatrix = projectionMatrix * viewMatrix * objectMatrix;
            // The event fires only when the bounds lie wholly outside the view; a bike that is
            // partly visible counts as in view.
            if (!IsObjectInView(objectToProjectionMatrix, _BikeBounds))
            {
                if (ObjectWentOutOfView != null)
                    ObjectWentOutOfView(this, EventArgs.Empty);
            }
        }

        private bool IsObjectInView(Matrix4x4 aObjectToProjectionMatrix, Bounds aBounds)
        {

            // Frustum planes taken from a combined matrix lie in the space that matrix maps from,
            // here object space, so the bounds need no transform.
            return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(aObjectToProjectionMatrix), aBounds);
        }

        private void HandleSelectNextFeature(object aSender, EventArgs aEventArgs)
        {
            if (SelectNextFeature != null)
                SelectNextFeature(this, EventArgs.Empty);
        }

        private void HandleSelectPreviousFeature(object aSender, EventArgs aEventArgs)
        {
            if (SelectPreviousFeature != null)
                SelectPreviousFeature(this, EventArgs.Empty);
        }

        /// <summary>
        /// The sender is cast to ConfigurationCameraController, so this must only be subscribed to
        /// that controller.
        /// </summary>
        private void HandleOrbitAmountChanged(object aSender, EventArgs aEventArgs)
        {
            if (ConfigureExploreFractionChanged != null)
                ConfigureExploreFractionChanged(((ConfigurationCameraController)aSender).OrbitAmount);
        }

        /// <summary>
        /// A count of 2 raises DoubleTap and a count of 1 raises SingleTap; any other count is
        /// ignored.
        /// </summary>
        private void HandleTap(object aSender, MonoTouchEventArgs aTouch)
        {
            if (aTouch.Count == 2)
            {
                if (DoubleTap != null)
                    DoubleTap(this, EventArgs.Empty);
            }
            else if (aTouch.Count == 1)
            {
                if (SingleTap != null)
                    SingleTap(this, EventArgs.Empty);
            }
        }

        private void HandleCameraTransitionComplete(object aSender, EventArgs aEventArgs)
        {
            CameraTransition cameraTransition = (CameraTransition)aSender;
            // Always unsubscribes; a transition that has since been replaced does nothing further.
            cameraTransition.Complete -= HandleCameraTransitionComplete;
            // For the current transition, the pose source is cleared and every interaction camera
            // not used by the new mode is deactivated.
            if (cameraTransition == _CameraTransition)
            {
                _CameraTransition = null;
                if (_InteractionMode != InteractionMode.Explore)
                    _ExploreInteractionCamera.gameObject.SetActive(false);
                if (_InteractionMode != InteractionMode.Feature)
                    _FeatureInteractionCamera.gameObject.SetActive(false);
                if (_InteractionMode != InteractionMode.Configuration)
                    _ConfigurationInteractionCamera.gameObject.SetActive(false);
                if (_InteractionMode != InteractionMode.ARGyro && _InteractionMode != InteractionMode.ARMarker)
                    _ARInteractionCamera.gameObject.SetActive(false);

                // Only the AR controller that matches the current mode stays enabled.
                if (_InteractionMode != InteractionMode.ARGyro)
                    _ARGyroCameraController.enabled = false;
                if (_InteractionMode != InteractionMode.ARMarker)
                    _ARMarkerCameraController.enabled = false;

                if (TransitionComplete != null)
                    TransitionComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both render cameras report renders, but only the active one triggers the blur, so it
        /// runs once per frame.
        /// </summary>
        private void HandleCameraRendered(object aSender, EventArgs aEventArgs)
        {
            if (this.ActiveRenderCamera == ((Camera)aSender))
                UpdateBlurredSceneTexture();
        }

        private void UpdateBlurredSceneTexture()
        {
            if (_SceneTexture != null)
            {
                // Quarter size with a floor of 4: 2880×1620 gives 720×405, and 10×10 gives 4×4.
                int width = Mathf.Max(4, Mathf.RoundToInt(_SceneTexture.width / 4.0f));
                int height = Mathf.Max(4, Mathf.RoundToInt(_SceneTexture.height / 4.0f));
                if (_BlurredSceneTexture == null || _BlurredSceneTexture.width != width || _BlurredSceneTexture.height != height)
                {
                    if (_BlurredSceneTexture == null)
                    {
                        _BlurredSceneTexture = new RenderTexture(width, height, 0);
                        _BlurredSceneTexture.hideFlags = HideFlags.DontSave;
                    }
                    else
                    {
                        _BlurredSceneTexture.Release();
                        _BlurredSceneTexture.width = width;
                        _BlurredSceneTexture.height = height;
                    }
                    Shader.SetGlobalTexture("_BlurredSceneTex", _BlurredSceneTexture);
                }
                // Creates the texture if needed and blurs only when creation succeeds.
                if (_BlurredSceneTexture.IsCreated() || _BlurredSceneTexture.Create())
                    _BlurEffect.DoBlur(_SceneTexture, _BlurredSceneTexture);
            }
        }

        /// <summary>
        /// Applies the newly created lighting textures to the current bike.
        /// </summary>
        private void HandleLightingTexturesCreated(object aSender, EventArgs aEventArgs)
        {
            AssignARLightingTextures();
        }

        /// <summary>
        /// Must not be called with None as the target mode, because the target controller's pose is
        /// used to build the transition; the shown callers handle None first.
        /// </summary>
        private void TransitionToInteractionMode(InteractionMode aToInteractionMode, InteractionMode aFromInteractionMode, CameraTransform aReferenceCameraTransform)
        {
            ICameraController toCameraController = GetCameraController(aToInteractionMode);
            // Starting pose for a switch from None: a new transform built from the current pose,
            // which the Explore case replaces with a wider default.
            CameraTransform fromCameraTransform = new CameraTransform(_ActiveCameraController.CameraTransform);

            float duration = 0.5f;
            Func<float, float> ease = Easing.quadOut;

            ICameraController fromCameraController = GetCameraController(aFromInteractionMode);

            // From a real mode, the transition starts at that controller's live pose, or at the
            // running transition itself so a mid-flight switch continues smoothly; the old
            // transition's completion is unhooked so it is ignored.
            if (fromCameraController != null)
            {
                fromCameraTransform = fromCameraController.CameraTransform;

                if (_CameraTransition != null) 
                {
                    _CameraTransition.Complete -= HandleCameraTransitionComplete;
                    fromCameraTransform = _CameraTransition;
                }
            }

            // Defaults are 0.5 s with quadOut; Explore from Configuration uses 1.3 s with expoOut,
            // Explore from None uses 2 s with expoOut, Feature uses 0.7 s and Configuration from
            // Explore uses 1.1 s with expoOut.
            switch (aToInteractionMode)
            {
                case InteractionMode.ARGyro:
                    {
                        // Starts from the reference pose; re-entering gyro zeroes the object
                        // position and recenters, a switch from any mode other than marker also
                        // recenters, and a switch from marker keeps the pose.
                        ResetCameraController(_ARGyroCameraController, aReferenceCameraTransform);
                        if (aFromInteractionMode == InteractionMode.ARGyro)
                        {
                            _ARGyroCameraController.CameraTransform.ObjectPosition = Vector3.zero;
                            _ARGyroCameraController.Center();
                        }
                        else if (aFromInteractionMode != InteractionMode.ARMarker)
                            _ARGyroCameraController.Center();
                        _ARGyroCameraController.enabled = true;
                        _ARInteractionCamera.gameObject.SetActive(true);
                        break;
                    }
                case InteractionMode.ARMarker:
                    {
                        // The marker controller always starts from its default pose, whatever
                        // reference is passed.
                        ResetCameraController(_ARMarkerCameraController, null);
                        _ARMarkerCameraController.enabled = true;
                        _ARInteractionCamera.gameObject.SetActive(true);
                        break;
                    }
                case InteractionMode.Explore:
                    {
                        ease = aFromInteractionMode == InteractionMode.Configuration ? Easing.expoOut : ease;
                        duration = (aFromInteractionMode == InteractionMode.Configuration ? 1.3f : 0.5f);
                        // Entering from None starts farther out and turned: 1.2 times the default
                        // distance, pitch 10 and yaw 225.
                        if (aFromInteractionMode == InteractionMode.None)
                        {
                            ease = Easing.expoOut;
                            duration = 2.0f;
                            fromCameraTransform = DefaultCameraTransform(true, 0.9f);
                            fromCameraTransform.TargetDistance *= 1.2f;
                            fromCameraTransform.Pitch = 10.0f;
                            fromCameraTransform.Yaw = 225.0f;
                        }
                        // Explore always restarts from its default pose; a reference contributes
                        // only its yaw and object rotation, and the object is put back at the
                        // origin.
                        ResetCameraController(_ExploreCameraController, null);
                        if (aReferenceCameraTransform != null)
                        {
                            _ExploreCameraController.CameraTransform.Yaw = aReferenceCameraTransform.Yaw;
                            _ExploreCameraController.CameraTransform.ObjectRotation = aReferenceCameraTransform.ObjectRotation;
                        }
                        _ExploreCameraController.CameraTransform.ObjectPosition = Vector3.zero;
                        _ExploreInteractionCamera.gameObject.SetActive(true);
                        break;
                    }
                case InteractionMode.Feature:
                    {
                        duration = 0.7f;
                        ResetCameraController(_FeatureCameraController, aReferenceCameraTransform);
                        _FeatureInteractionCamera.gameObject.SetActive(true);
                        break;
                    }
                case InteractionMode.Configuration:
                    {
                        ease = aFromInteractionMode == (InteractionMode.Explore) ? Easing.expoOut : ease;
                        duration = aFromInteractionMode == (InteractionMode.Explore) ? 1.1f : 0.5f;
                        ResetCameraController(_ConfigurationCameraController, aReferenceCameraTransform);
                        _ConfigurationInteractionCamera.gameObject.SetActive(true);
                        break;
                    }

            }

            _ActiveCameraController = toCameraController;
            _CameraTransition = new CameraTransition(fromCameraTransform, toCameraController.CameraTransform, ease);
            // Only re-entering the same mode, as in CenterView, sets this flag.
            _CameraTransition.ApplyTargetChangeToSource = aToInteractionMode == aFromInteractionMode;
            _CameraTransition.Complete += HandleCameraTransitionComplete;

            // The transition runs as a coroutine on this component and calls
            // HandleCameraTransitionComplete when it finishes.
            StartCoroutine(_CameraTransition.Animate(duration));
        }

        private void TransitionToRenderingMode(RenderingMode aToRenderingMode, RenderingMode aFromRenderingMode)
        {
            Camera fromRenderCamera = GetRenderCamera(aFromRenderingMode);
            Camera toRenderCamera = GetRenderCamera(aToRenderingMode);

            // A blend starts only when the two modes map to different cameras, with a duration
            // argument of 0.
            if (fromRenderCamera != toRenderCamera)
                _CameraBlendComponent.StartBlend(fromRenderCamera, toRenderCamera, 0.0f);
        }

        private Camera GetRenderCamera(RenderingMode aRenderingMode)
        {
            switch (aRenderingMode)
            {
                case RenderingMode.Explore:
                    return _ExploreRenderCamera;
                case RenderingMode.AR:
                    return _ARRenderCamera.Camera;
                // Any rendering mode other than Explore or AR throws.
                default:
                    throw new System.Exception();
            }
        }

        /// <summary>
        /// Returns the distance at which the largest half-extent of the bike fills aScreenScale of
        /// the view's half-height, widened for portrait screens.
        /// </summary>
        private float GetTargetDistance(float aFov, float aScreenScale)
        {
            // Example: at 35° and scale 0.9, tan 17.5° ≈ 0.3153, so vRadius ≈ 0.2838.
            float vRadius = aScreenScale * Mathf.Tan(0.5f * aFov * Mathf.Deg2Rad);

            //Fov is shared on the vertical axis
            if (Screen.width < Screen.height)
                vRadius *= (float)Screen.width / (float)Screen.height;

            

            // With the default bounds the extents are 1.1, 0.65 and 0.35, so maxRadius is 1.1.
            float maxRadius = Mathf.Max(_BikeBounds.extents.x, _BikeBounds.extents.y, _BikeBounds.extents.z);

            // In landscape, 1.1 / 0.2838 ≈ 3.88; on a 1080×1920 portrait screen, vRadius becomes
            // 0.2838 × 0.5625 ≈ 0.160, giving about 6.89.
            float distance = maxRadius / vRadius;

            // Never closer than 2 units, even for small bounds or wide views.
            return Mathf.Max(2f, distance);
        }

        /// <summary>
        /// Position is read before Target changes, so the camera stays in place and only the target
        /// moves along the view direction.
        /// </summary>
        private void SetTargetDistance(CameraTransform aCameraTransform, float aDistance)
        {
            aCameraTransform.Target = aCameraTransform.Position + aDistance * aCameraTransform.Direction;
            aCameraTransform.TargetDistance = aDistance;
        }

        private ICameraController GetCameraController(InteractionMode aInteractionMode)
        {
            switch (aInteractionMode)
            {
                case InteractionMode.Explore:
                    return _ExploreCameraController;
                case InteractionMode.Feature:
                    return _FeatureCameraController;
                case InteractionMode.Configuration:
                    return _ConfigurationCameraController;
                case InteractionMode.ARGyro:
                    return _ARGyroCameraController;
                case InteractionMode.ARMarker:
                    return _ARMarkerCameraController;
                // None has no controller; callers check for null before using the result.
                case InteractionMode.None:
                    return null;
            }

            // Mode values not listed above throw.
            throw new System.Exception();
        }
    }
}
