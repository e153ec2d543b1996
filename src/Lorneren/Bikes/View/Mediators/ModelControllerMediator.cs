/*
 * Keeps one ModelController object in the scene in step with the selected bike and the application
 * state. Registration creates the controller, and state changes hide or show it. Bike and preview
 * notifications either reapply parts to the loaded model or trigger a full reload, and AR start
 * and stop move its shadow plane's render queue. A full reload clears the model, waits one frame
 * and fetches the configured asset bundle. Once the controller reports the model loaded, it
 * applies the part list and announces the new instance.
 */
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Mediators;
using PureMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

namespace Lorneren.Bikes.View.Mediators
{
    public class ModelControllerMediator : BaseMediator
    {
        public new const string NAME = "ModelControllerMediator";

        /// <summary>
        /// Set only through PreviewBike; when non-null, its part list is applied instead of the
        /// current bike's, while the model itself still comes from TheBikeProxy.Bike.
        /// </summary>
        private BikeVO _PreviewBike;

        private ModelController _ModelController;

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    "ApplicationStateChanged",
                    "BikeChanged",
                    "PreviewBike",
                    "ClearPreview",
                    "AssetMappingLoaded",
                    "ARStarted",
                    "ARStopped",
                    "ARMarkerFound",
                    "ARMarkerLost",
                    "ExitConfigureExplore",
                    "ClearBikeInstance"
                };
            }
        }

        private BikeVO PreviewBike
        {
            get { return _PreviewBike; }
            // Only a real change triggers UpdateBike, so repeating "PreviewBike" with the same
            // object, or sending "ClearPreview" with no preview set, does nothing.
            set
            {
                if (_PreviewBike != value)
                {
                    _PreviewBike = value;
                    UpdateBike();
                }
            }
        }

        public ModelControllerMediator() : base(NAME)
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();

            // The controller lives on a GameObject created here, so every later use of
            // _ModelController assumes OnRegister has already run.
            GameObject objModelController = new GameObject("ModelController");
            _ModelController = objModelController.AddComponent<ModelController>();
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "ApplicationStateChanged":
                    HandleStateChanged((ApplicationState)notification.Body);
                    break;

                case "BikeDataLoaded":
                case "BikeChanged":
                case "AssetMappingLoaded":
                    // While a preview is shown, changes to the real bike or the asset mapping are
                    // not applied; clearing the preview later calls UpdateBike through the setter.
                    if (PreviewBike == null)
                    {
                        UpdateBike();
                    }
                    break;

                case "PreviewBike":
                    PreviewBike = (BikeVO)notification.Body;
                    break;

                case "ClearPreview":
                    PreviewBike = null;
                    break;

                case "ClearBikeInstance":
                    if (_ModelController != null )
                    {
                        _ModelController.ClearModel();
                    }

                    break;

                case "ARStarted":
                    HandleARStarted();
                    break;

                case "ARStopped":
                    HandleARStopped();
                    break;

                case "ARMarkerFound":
                    HandleARMarkerFound(notification.Body as TrackableBehaviour);
                    break;

                case "ARMarkerLost":
                    HandleARMarkerLost(notification.Body as TrackableBehaviour);
                    break;
            }
        }

        private void HandleStateChanged(ApplicationState aState)
        {
            // The decision reads TheApplicationProxy.State rather than the argument; the five
            // listed states hide the model and every other state shows it.
            if ((TheApplicationProxy.State == ApplicationState.RangeMenu) ||
                (TheApplicationProxy.State == ApplicationState.RangeSelect) ||
                (TheApplicationProxy.State == ApplicationState.AccessoriesCatalogue) ||
                (TheApplicationProxy.State == ApplicationState.BikeVideos) ||
                (TheApplicationProxy.State == ApplicationState.OnBoarding))
            {
                _ModelController.Hide();
            }
            else
            {
                _ModelController.Show();
                // show the bike model if the onboarding was completed earlier. 
                if (TheApplicationProxy.GetLastState() == ApplicationState.OnBoarding)
                {
                    UpdateBike();
                }
            }
        }

        private void HandleARStarted()
        {
            // 3000 is the start of Unity's Transparent render queue range; ARStopped and every
            // full reload set 2999, just below it.
            _ModelController.SetShadowPlaneRenderQueue(3000);
        }

        private void HandleARStopped()
        {
            _ModelController.SetShadowPlaneRenderQueue(2999);
        }

        private void HandleARMarkerFound(TrackableBehaviour trackableBehaviour)
        {
        }

        private void HandleARMarkerLost(TrackableBehaviour trackableBehaviour)
        {
        }


        private void UpdateBike()
        {
            // With no current bike nothing happens, even when a preview bike is set.
            if (TheBikeProxy.Bike != null)
            {
                // no need to reload new model to update the color as we do have a part map that contains 
                // the mesh names and the tint or texture name
                if (_ModelController.BikeInstance == null ||
                    _ModelController.BikeInstance.name != TheBikeProxy.Bike.Model)
                {
                    // we need to update the bike since the new config doesn't have the the loaded
                    //   model
                    UpdateBikeModel();
                }
                else
                {
                    // Reached when the loaded instance's name equals the bike's model name; only
                    // the part list is reapplied, so switching parts or colours avoids a reload.
                    _ModelController.UpdateBike(TheBikeProxy.Bike.Model, TheAssetMappingProxy.GetBikePartList(_PreviewBike ?? TheBikeProxy.Bike));
                }
            }
        }

        private void UpdateBikeModel()
        {
            // The "MC" tag pairs this indicator with the HideActivityIndicator sent from the load
            // callback; OnBoardingMediator also hides the "MC" indicator.
            SendNotification("ShowActivityIndicator", "MC");

            _ModelController.ClearModel();

            // The handler sets OnModelLoaded to null after it runs, so it fires for this load only
            // and handlers from earlier reloads do not accumulate.
            _ModelController.OnModelLoaded += delegate ()
            {
                // _PreviewBike and TheBikeProxy.Bike are read when loading finishes, not when the
                // reload started, so a preview set in the meantime is used.
                _ModelController.UpdateBike(TheBikeProxy.Bike.Model, TheAssetMappingProxy.GetBikePartList(_PreviewBike ?? TheBikeProxy.Bike));

                SendNotification("BikeModelChanged", _ModelController.BikeInstance);
                SendNotification("HideActivityIndicator", "MC");
                _ModelController.OnModelLoaded = null;
            };

            _ModelController.SetShadowPlaneRenderQueue(2999);

            // The config lookup and bundle fetch run one frame later, after ClearModel and the
            // render queue change above have taken effect.
            ApplicationBehaviour.Instance.WaitOneFrame(delegate ()
            {
                BikeConfiguration.Model aBikeModel = TheBikeProxy.BikeConfiguration.Models.Find((BikeConfiguration.Model m) => m.Name == TheBikeProxy.Bike.Model);
              
                // If the bundle cannot be fetched, AddModel is called with the bundle name string
                // instead of a bundle object, through the controller's other overload.
                TheAssetBundlesProxy.GetAssetBundle(aBikeModel.AssetBundleName)
                    .Then((aBundle)  => { _ModelController.AddModel(aBundle); })
                    .Catch((e) => { _ModelController.AddModel(aBikeModel.AssetBundleName); });
            });
        }
    }
}
