/*
 * Owns a ModelRenderController created at registration and serves two requests.
 * RenderServer.RequestLoadModel fetches a bundle through the asset bundles proxy and hands it to
 * the controller. A counter keeps a single OnModelLoaded subscription alive until every pending
 * load has reported, and each report broadcasts the cached bundle names as
 * RenderServer.LoadedModelsUpdated. RenderServer.RequestUpdateBike forwards bundle and parts to
 * UpdateBike, and the controller's OnModelReady result comes back out as
 * RenderServer.UpdatedBikeConfig.
 */
using Lorneren.Bikes.View.Components;
using Lorneren.RenderServer.Configuration;
using Lorneren.RenderServer.Model.VO;
using Lorneren.RenderServer.View.Components;
using PureMVC.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.RenderServer.View.Mediators
{
    public class ModelControllerMediator : BaseMediator
    {
        #region Constants

        public new const String NAME = "ModelControllerMediator";

        #endregion 

        #region Private + protected vars

        ModelRenderController _ModelController;
        /// <summary>
        /// Number of loads started whose OnModelLoaded report has not yet arrived.
        /// </summary>
        int _PendingLoadCount;

        #endregion

        #region Properties

        public override IEnumerable<String> ListNotificationInterests
        {
            get
            {
                // Adds to the base interests rather than replacing them.
                return new List<String>(base.ListNotificationInterests) {
                    "RenderServer.RequestLoadModel",
                    "RenderServer.RequestUpdateBike"
                };
            }
        }

        #endregion

        #region Constructor

        public ModelControllerMediator() 
            : base(NAME)
        {
        }

        #endregion

        #region Public methods

        public override void OnRegister()
        {
            base.OnRegister();

            GameObject objModelController = new GameObject("ModelRenderController");
            _ModelController = objModelController.AddComponent<ModelRenderController>();
            _ModelController.OnModelReady += HandleModelReady;
        }

        public override void HandleNotification(INotification notification)
        {
            base.HandleNotification(notification);

            String name = notification.Name;

            if (name == "RenderServer.RequestLoadModel") {

                // The body must be the bundle name as a string, or the cast throws.
                HandleRequestLoadModel((String)notification.Body);


            } else if (name == "RenderServer.RequestUpdateBike") {

                HandleRequestUpdateBike((RequestModelUpdateVO)notification.Body);
            }
        }

        #endregion

        #region Private methods

        private void HandleRequestUpdateBike(RequestModelUpdateVO aVO)
        {
            if (null != aVO) {
                _ModelController.UpdateBike(aVO.AssetBundle, aVO.Parts);
            } else {
                Debug.LogWarning("aBundleName is null");
            }
        }

        private void HandleModelReady(bool aIsReady)
        {
            SendNotification("RenderServer.UpdatedBikeConfig", aIsReady);
        }

        private void HandleModelLoaded()
        {
            // Example: two load requests raise the count to 2. The first report drops it to 1 and
            // keeps the subscription; the second drops it to 0 and unsubscribes. Clamping to zero
            // keeps a stray extra report from making the count negative.
            if (--_PendingLoadCount <= 0) {
                _PendingLoadCount = 0;
                _ModelController.OnModelLoaded -= HandleModelLoaded;
            }
            // Sent on every report, not only after the last pending load.
            SendNotification("RenderServer.LoadedModelsUpdated", _ModelController.GetCachedBundleNames());
        }

        private void HandleRequestLoadModel(String aBundleName)
        {
            // A single handler stays subscribed while loads are pending and removes only itself
            // once every pending load has finished.
            if (_PendingLoadCount++ == 0) {
                _ModelController.OnModelLoaded += HandleModelLoaded;
            }

            // The fetch is run through ApplicationBehaviour.Instance.WaitOneFrame rather than
            // inline.
            ApplicationBehaviour.Instance.WaitOneFrame(delegate {

                TheAssetBundlesProxy.GetAssetBundle(aBundleName)
                    .Then(aBundle => {
                        _ModelController.AddModel(aBundle);

                    }).Catch(e => {
                        // If the fetch fails, the controller is given the bundle name instead of a
                        // loaded bundle.
                        _ModelController.AddModel(aBundleName);
                    });

            });
        }

        #endregion
    }
}
