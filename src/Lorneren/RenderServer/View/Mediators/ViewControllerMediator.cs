/*
 * Creates the camera ViewController and drives it from notifications and application state. The
 * controller is built inactive at registration. It is switched on in Explore mode at the highest
 * quality level only for the Ready and Render states. Any other state sets interaction to None,
 * drops to the lowest quality level and deactivates it. Camera notifications take effect only
 * while it is active. Its events flow back out: a new scene texture is broadcast as
 * SceneTextureChanged, and a double tap or an object leaving view recentres the camera.
 */
using Lorneren.Bikes.View.Components.Cameras;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.Bikes.View.Enums;
using Lorneren.RenderServer.Model.Enums;
using Alsanex.UnityLib.Input;
using PureMVC.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.RenderServer.View.Mediators
{
	public class ViewControllerMediator : BaseMediator
	{
		#region Constants
		
		public new const String NAME = "ViewControllerMediator";
		
		#endregion
		
		#region Private vars

        private ViewController _ViewController;

        #endregion

        #region Properties

        public override IEnumerable<String> ListNotificationInterests
		{
			get 
			{
				return new List<String>(base.ListNotificationInterests)
				{
                    "AssetMappingLoaded",
                    "ExitConfigureExplore",
                    "BikeModelChanged",
                    "BikeFeatureChanged",
                    "RenderServer.SetCameraInteraction",
                    "RenderServer.SetCameraTransform"
                };
			}    
		}
		
		#endregion
		
		#region Constructor
		
		public ViewControllerMediator() 
			: base(NAME)
		{
        }
		
		#endregion
		
		#region Public methods

		public override void OnRegister()
		{
            GameObject objViewController = new GameObject("ViewController");
            // Stays inactive until HandleStateChanged receives Ready or Render.
            ViewComponent = _ViewController = objViewController.AddComponent<ViewController>();
            _ViewController.gameObject.SetActive(false);

            _ViewController.ObjectWentOutOfView += HandleObjectWentOutOfView;
            _ViewController.SceneTextureChanged += HandleSceneTextureChanged;
            _ViewController.TransitionComplete += HandleTransitionComplete;
            _ViewController.ExploreCameraGesture += HandleExploreCameraGesture;
            _ViewController.ConfigureExploreFractionChanged += HandleConfigureExploreFractionChanged;
            _ViewController.SingleTap += HandleSingleTap;
            _ViewController.DoubleTap += HandleDoubleTap;
        }

        private void HandleDoubleTap(object sender, EventArgs e)
        {
            _ViewController.CenterView();
        }

        private void HandleSingleTap(object sender, EventArgs e)
        {
          
        }

        private void HandleConfigureExploreFractionChanged(float aValue)
        {

        }

        private void HandleExploreCameraGesture(object sender, MonoTouchEventArgs evtArgs, string type)
        {

        }

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name) {
                
                case "BikeModelChanged":

                    // A null body is ignored, so the current bike instance is kept.
                    if (aNotification.Body == null) {
                        break;
                    }
                
                    _ViewController.BikeInstance = (GameObject)aNotification.Body;
                    break;
                
                case "RenderServer.SetCameraInteraction":
                    // The body must be a bool, or the cast throws.
                    HandleCameraInteractionMode((bool)aNotification.Body);
                    break;

                case "RenderServer.SetCameraTransform":

                    HandleCameraTransform((CameraTransform)aNotification.Body);
                    break;

                default:

                    // Other interests, such as AssetMappingLoaded, ExitConfigureExplore and
                    // BikeFeatureChanged, are passed to the base mediator.
                    base.HandleNotification(aNotification);
                    break;
            }
        }
        
        public override void HandleStateChanged(ApplicationState aState)
        {
            switch (aState) {

                case ApplicationState.Ready:
                case ApplicationState.Render:
                    _ViewController.gameObject.SetActive(true);
                    SwitchToExplore();
                    // The last index is the highest quality level; with six named levels this is
                    // 5.
                    _ViewController.SetQuality(QualitySettings.names.Length - 1);
                    break;
                
                default:
                    _ViewController.InteractionMode = InteractionMode.None;
                    // Index 0 is the lowest quality level.
                    _ViewController.SetQuality(0);
                    _ViewController.gameObject.SetActive(false);
                    break;
            }
        }
		
		#endregion

		#region Private methods

        private void HandleCameraInteractionMode(Boolean aEnabled)
        {
            // Ignored while the controller is inactive or its interaction mode is None, which is
            // the case after any state other than Ready or Render.
            if (_ViewController.gameObject.activeSelf && _ViewController.InteractionMode != InteractionMode.None) {
                _ViewController.EnableCameraController(aEnabled);
            }
        }

        private void HandleCameraTransform(CameraTransform aTransform)
        {
            // A transform is applied by switching interaction to Explore with it; null transforms
            // and an inactive controller are ignored.
            if (_ViewController.gameObject.activeSelf && aTransform != null) {
                _ViewController.SetInteractionMode(InteractionMode.Explore, aTransform);
            }
        }

        private void HandleTransitionComplete(object aScender, EventArgs aEventArgs)
        {
        }

        private void HandleObjectWentOutOfView(object aSender, EventArgs aEventArgs)
        {
            _ViewController.CenterView();
        }

        private void HandleSceneTextureChanged(object aSender, EventArgs aEventArgs)
        {
            SendNotification("SceneTextureChanged", _ViewController.SceneTexture);
        }

        private void SwitchToExplore()
        {
            // Leaving configure-explore mode is announced first with ConfigureExploreStopped.
            if (_ViewController.IsConfigureExploreMode) {
                SendNotification("ConfigureExploreStopped");
            }

            // In Explore the rendering mode is kept and only interaction switches; otherwise both
            // switch to Explore.
            if (RenderingMode.Explore == _ViewController.RenderingMode) {
                _ViewController.SetInteractionMode(InteractionMode.Explore);

            } else {
                _ViewController.RenderingMode = RenderingMode.Explore;
                _ViewController.InteractionMode = InteractionMode.Explore;
            }
        }

        #endregion
        
    }
}
