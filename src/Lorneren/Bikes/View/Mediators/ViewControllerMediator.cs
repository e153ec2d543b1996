/*
 * Owns the scene ViewController component and maps application state onto its rendering and
 * interaction modes. OnRegister creates the component on a new GameObject and subscribes to its
 * gesture, transition and texture events and to the global back buttons; those handlers mostly
 * turn input into notifications. Incoming state, feature, AR and bike-model notifications switch
 * the controller between Explore, Feature, Configuration and AR modes, set render quality, and
 * attach the loaded bike instance. Handlers dereference _ViewController, which is set in
 * OnRegister.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Components.Cameras;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.Bikes.View.Enums;
using Alsanex.UnityLib.Input;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
    public class ViewControllerMediator : BaseMediator
    {
        public new const string NAME = "ViewControllerMediator";

        /// <summary>
        /// Created in OnRegister and also stored as the ViewComponent; every handler below uses it
        /// directly.
        /// </summary>
        private ViewController _ViewController;

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    ApplicationNotifications.ShowShareDialog,
                    ApplicationNotifications.HideShareDialog,
                    ApplicationNotifications.AssetMappingLoaded,
                    ApplicationNotifications.ARStopped,
                    ApplicationNotifications.ARMarkerFound,
                    ApplicationNotifications.ARMarkerLost,
                    ApplicationNotifications.ExitConfigureExplore,
                    ApplicationNotifications.BikeModelChanged,
                    ApplicationNotifications.BikeFeatureChanged,
                    ApplicationNotifications.ApplicationStateChanged
                };
            }
        }

        /// <summary>
        /// No view component is passed in, because OnRegister creates it.
        /// </summary>
        public ViewControllerMediator() : base(NAME) { }

        #region Overrides

        public override void OnRemove()
        {
            base.OnRemove();
        }

        public override void OnRegister()
        {
            // Each registration creates a new GameObject named ViewController to host the
            // component.
            GameObject viewControllerGameObject = new GameObject("ViewController");
            ViewComponent = _ViewController = viewControllerGameObject.AddComponent<ViewController>();

            _ViewController.ObjectWentOutOfView += HandleObjectWentOutOfView;
            _ViewController.SceneTextureChanged += HandleSceneTextureChanged;
            _ViewController.TransitionComplete += HandleTransitionComplete;
            _ViewController.SelectNextFeature += HandleSelectNextFeature;
            _ViewController.SelectPreviousFeature += HandleSelectPreviousFeature;
            _ViewController.ExploreCameraGesture += HandleExploreCameraGesture;
            _ViewController.ConfigureExploreFractionChanged += HandleConfigureExploreFractionChanged;
            _ViewController.SingleTap += HandleSingleTap;
            _ViewController.DoubleTap += HandleDoubleTap;

            // The soft back button and the hardware back button share one handler.
            ApplicationBehaviour.Instance.OnBackButtonPressed += HandleBackButtonPressed;
            ApplicationBehaviour.Instance.OnHardBackButtonPressed += HandleBackButtonPressed;
        }

        private void HandleBackButtonPressed()
        {
            // Back on the Models screen quits the application; in any other state the notification
            // panel is hidden first and then BackPressed is broadcast.
            if (TheApplicationProxy.State == ApplicationState.Models)
            {
                Application.Quit();
            }
            else
            {
                SendNotification(NotificationKeys.HideNotificationPanel);
                SendNotification(ApplicationNotifications.BackPressed);
            }
        }

        private void HandleDoubleTap(object sender, EventArgs e)
        {
            // The result depends on both the interaction mode and the application state. In
            // Explore mode a double tap steps to the next feature, and in Feature mode it sends
            // SelectBikeFeature with a null body; both happen only in the Explore state. Any other
            // mode, such as AR or Configuration, recenters the view.
            var tCurrentState = TheApplicationProxy.State;
            var tInteractionMode = _ViewController.InteractionMode;

            switch (tInteractionMode)
            {
                case InteractionMode.Explore:
                    if (tCurrentState == ApplicationState.Explore)
                    {
                        SendNotification(ApplicationNotifications.SelectNextBikeFeature);
                    }
                    break;

                case InteractionMode.Feature:
                    if (tCurrentState == ApplicationState.Explore)
                    {
                        SendNotification(ApplicationNotifications.SelectBikeFeature, null);
                    }
                    break;

                default:
                    _ViewController.CenterView();
                    break;
            }
        }

        private void HandleSingleTap(object sender, EventArgs e)
        {
            // A single tap acts only in configure-explore mode. ExitConfigureExplore is also one
            // of this mediator's interests, so it comes back here and switches to the
            // configuration camera.
            if (_ViewController.IsConfigureExploreMode)
            {
                SendNotification(ApplicationNotifications.ExitConfigureExplore);
            }
        }

        private void HandleConfigureExploreFractionChanged(float aValue)
        {
            // Every fraction is forwarded. ConfigureExploreStarted is also sent each time the
            // value is 1 or more, so repeated full values send it again.
            SendNotification(ApplicationNotifications.ConfigureExploreFractionChanged, aValue);
            if (aValue >= 1) { SendNotification(ApplicationNotifications.ConfigureExploreStarted); }
        }

        private void HandleExploreCameraGesture(object sender, MonoTouchEventArgs evtArgs, string type)
        {
            switch (type)
            {
                // Only the end of a rotate gesture is tracked, and only in Explore or a config
                // state; both branches log the same View360 event. Other gesture types are
                // ignored.
                case "endRotate":

                    if (TheApplicationProxy.State == ApplicationState.Explore) {
                        AnalyticsProxy.TrackEvent("Configurator", "View360", AnalyticsProxy.GetVariantName());
                    }else if (ApplicationProxy.IsConfigState(TheApplicationProxy.State)) {
                        AnalyticsProxy.TrackEvent("Configurator", "View360", AnalyticsProxy.GetVariantName());
                    }

                    break;
            }
        }
        #endregion
        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                #region AR Specific
                case ApplicationNotifications.BikeFeatureChanged:
                    HandleFeatureChanged();
                    break;

                case ApplicationNotifications.ApplicationStateChanged:
                    // The body must be the new ApplicationState, because it is unboxed directly.
                    HandleApplicationStateChanged((ApplicationState)aNotification.Body);
                    break;

                case ApplicationNotifications.ARStopped:
                    // Detaches the video texture from the controller once AR has stopped.
                    _ViewController.VideoTexture = null;
                    break;

                case ApplicationNotifications.ARMarkerFound:
                    // Marker found and lost only toggle between the two AR modes, so they change
                    // nothing while another interaction mode is active.
                    if (_ViewController.InteractionMode == InteractionMode.ARGyro)
                    {
                        _ViewController.InteractionMode = InteractionMode.ARMarker;
                    }
                    break;

                case ApplicationNotifications.ARMarkerLost:
                    if (_ViewController.InteractionMode == InteractionMode.ARMarker)
                    {
                        _ViewController.InteractionMode = InteractionMode.ARGyro;
                    }
                    break;
                #endregion

                case ApplicationNotifications.ExitConfigureExplore:
                    SwitchToConfiguration();
                    break;

                case ApplicationNotifications.BikeModelChanged:
                    // A null body is ignored. Otherwise the time from BikeLoadTime to now is
                    // logged in seconds (a load started 2.5 s earlier logs 2.5), and the
                    // GameObject becomes the controller's bike instance.
                    if (aNotification.Body != null)
                    {
                        var dur = DateTime.Now - TheBikeProxy.BikeLoadTime;
                        AnalyticsProxy.TrackEvent("AppStats", "BikeLoadTime", dur.TotalSeconds);

                        _ViewController.BikeInstance = (GameObject)aNotification.Body;
                    }

                    break;
            }
        }

        private void HandleApplicationStateChanged(ApplicationState aApplicationState)
        {
            switch (aApplicationState)
            {
                case ApplicationState.CountrySelect:
                case ApplicationState.Models:
                    {
                        // Country selection and the model list turn interaction off and drop to
                        // quality index 0.
                        _ViewController.InteractionMode = InteractionMode.None;
                        _ViewController.SetQuality(0);
                        break;
                    }

                case ApplicationState.Configure:
                case ApplicationState.ConfigureColor:
                case ApplicationState.Explore:
                    {
                        SwitchToExplore();
                        // Configure, colour and Explore use the highest quality level, the last
                        // index of QualitySettings.names; with six levels defined that is 5.
                        _ViewController.SetQuality(QualitySettings.names.Length - 1);
                        break;
                    }

                case ApplicationState.ConfigureDetails:
                case ApplicationState.ConfigurePacksDetail:
                case ApplicationState.ConfigurePacksList:
                case ApplicationState.ConfigureCategoryList:
                    {
                        // The detail and list configuration states move to the configuration
                        // camera and leave quality unchanged.
                        SwitchToConfiguration();
                        break;
                    }

				case ApplicationState.AR:
                    {
                        SwitchToAR();
                        break;
                    }
            }
        }

        private void HandleTransitionComplete(object aScender, EventArgs aEventArgs)
        {
            var tARProxy = (ARProxy)Facade.RetrieveProxy(ARProxy.NAME);

            // Any finished transition outside AR stops AR if it is running.
            if ((TheApplicationProxy.State != ApplicationState.AR) && tARProxy.IsStarted)
            {
                SendNotification(ApplicationNotifications.StopAR);
            }
        }

        private void HandleObjectWentOutOfView(object aSender, EventArgs aEventArgs)
        {
            var tARProxy = (ARProxy)Facade.RetrieveProxy(ARProxy.NAME);
            // When the object leaves the view, AR extended tracking is reset and the view is
            // recentered.
            tARProxy.ResetExtendedTracking();
            _ViewController.CenterView();
        }

        private void HandleSelectNextFeature(object aSender, EventArgs aEventArgs)
        {
            // Feature-stepping gestures are acted on only in the Explore state, which matches the
            // double-tap rule.
            if (TheApplicationProxy.State == ApplicationState.Explore)
            {
                SendNotification(ApplicationNotifications.SelectNextBikeFeature);
            }
        }

        private void HandleSelectPreviousFeature(object aSender, EventArgs aEventArgs)
        {
            if (TheApplicationProxy.State == ApplicationState.Explore)
            {
                SendNotification(ApplicationNotifications.SelectPreviousBikeFeature);
            }
        }

        private void HandleSceneTextureChanged(object aSender, EventArgs aEventArgs)
        {
            SendNotification(ApplicationNotifications.SceneTextureChanged, _ViewController.SceneTexture);
        }

        private void SwitchToAR()
        {
            // Each switch out of configure-explore sends ConfigureExploreStopped first, so
            // listeners see the stop before the modes change.
            if (_ViewController.IsConfigureExploreMode) { SendNotification(ApplicationNotifications.ConfigureExploreStopped); }

            var tARProxy = (ARProxy)Facade.RetrieveProxy(ARProxy.NAME);
            _ViewController.TrackedCamera = tARProxy.Camera;
            _ViewController.RenderingMode = RenderingMode.AR;
            // Interaction follows the current marker state, marker-based when a marker is already
            // found and gyro-based otherwise; later marker notifications flip between the two.
            _ViewController.InteractionMode = tARProxy.IsMarkerFound ? InteractionMode.ARMarker : InteractionMode.ARGyro;
        }

        private void SwitchToExplore()
        {
            if (_ViewController.IsConfigureExploreMode) { SendNotification(ApplicationNotifications.ConfigureExploreStopped); }

            // When already rendering Explore, only the interaction mode is changed through
            // SetInteractionMode; otherwise both the rendering and interaction properties are set.
            if (_ViewController.RenderingMode == RenderingMode.Explore)
            {
                _ViewController.SetInteractionMode(InteractionMode.Explore);
            }
            else
            {
                _ViewController.RenderingMode = RenderingMode.Explore;
                _ViewController.InteractionMode = InteractionMode.Explore;
            }
        }

        private void SwitchToConfiguration()
        {
            var config = TheBikeProxy.BikeConfiguration.ConfigurationCamera;

            // Without a configuration camera the switch returns before ConfigureExploreStopped is
            // sent and leaves both modes unchanged.
            if (config == null)
            {
                Debug.LogWarning("Configuration Camera null!");
                return;
            }

            if (_ViewController.IsConfigureExploreMode) { SendNotification(ApplicationNotifications.ConfigureExploreStopped); }

            var cam = new CameraTransform();
            // The configured camera's transform is copied into a new CameraTransform, and that
            // copy is passed on.
            cam.CopyFrom(config);

            _ViewController.RenderingMode = RenderingMode.Explore;
            _ViewController.SetInteractionMode(InteractionMode.Configuration, cam);
        }

        private void HandleFeatureChanged()
        {
            // Feature changes move the camera only while rendering Explore; in other rendering
            // modes, such as AR, they are ignored.
            if (_ViewController.RenderingMode == RenderingMode.Explore)
            {
                var feature = TheBikeProxy.GetFeature();
                var featureCamera = default(Camera);

                if (feature != null)
                {
                    featureCamera = feature.Camera;

                    if (featureCamera == null)
                    {
                        Debug.LogWarning("Feature has no camera: " + feature.Id);
                    }
                }

                // When no feature is selected, or the feature has no camera, interaction returns
                // to free Explore; otherwise the view moves in Feature mode to a copy of the
                // feature camera's transform.
                if (featureCamera == null)
                {
                    _ViewController.SetInteractionMode(InteractionMode.Explore);
                }
                else
                {
                    var cam = new CameraTransform();
                    cam.CopyFrom(featureCamera);
                    _ViewController.SetInteractionMode(InteractionMode.Feature, cam);
                }
            }
        }
    }

}
