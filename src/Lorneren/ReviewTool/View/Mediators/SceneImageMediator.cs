/*
 * Drives the scene image container in the Review state: it applies texture, offset and background
 * notifications to the container and hides the container when registered. Texture and offset
 * updates are skipped when no container was given, while background changes, show and hide use it
 * directly. Any other notification goes to the base handler.
 */
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Interfaces;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.Bikes.View.Components;

namespace Lorneren.ReviewTool.View.Mediators
{
    public class SceneImageMediator : BaseMediator
    {
        #region Constants
        public new const string NAME = "SceneImageMediator";
        #endregion

        #region Properties
        public SceneImageContainer SceneImage
        {
            get { return ViewComponent as SceneImageContainer; }
        }

        /// <summary>
        /// HandleNotification handles the three ApplicationNotifications entries; the
        /// string-literal entry falls through to the base handler.
        /// </summary>
        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>(base.ListNotificationInterests)
                {
                    // User-driven event notifications:
                    ApplicationNotifications.SceneTextureChanged,
                    // System events notifications:
                    "ApplicationStateChanged",
                    // Direct Command notifications
                    ApplicationNotifications.SetSceneBackground,
                    ApplicationNotifications.ApplySceneImageOffset,
                };
            }
        }
        #endregion

        #region Cstor
        public SceneImageMediator(SceneImageContainer aSceneImage) : base(NAME, aSceneImage)
        {
        }
        #endregion

        #region Init
        public override void OnRegister()
        {
            ViewState = ApplicationState.Review;

            if (SceneImage == null)
                Debug.LogWarning("No SceneImage assigned.");

            // The container stays hidden until ShowView activates it.
            HideView();
        }
        #endregion

        #region Update
        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case ApplicationNotifications.SceneTextureChanged:
                    if (SceneImage != null)
                        SceneImage.sceneImage.Texture = aNotification.Body as Texture;
                    break;

                case ApplicationNotifications.ApplySceneImageOffset:
                    // The body must be a Vector2, such as the (190, 0) or zero offset that
                    // ReviewMediator sends when its menu opens or closes; any other body type
                    // throws on unboxing.
                    if (SceneImage != null)
                        SceneImage.Offset = (Vector2)aNotification.Body;
                    break;

                case ApplicationNotifications.SetSceneBackground:
                    // The body must be a boxed int holding the background index.
                    UpdateSceneBackground((int)aNotification.Body);
                    break;

                default:
                    base.HandleNotification(aNotification);
                    break;
            }
        }
        #endregion

        #region Show / Hide
        public override void ShowView()
        {
            SceneImage.gameObject.SetActive(true);
            // The vignette is applied again each time the view is shown.
            UpdateVignetteEffect();
        }

        public override void HideView()
        {
            SceneImage.gameObject.SetActive(false);
        }
        #endregion

        #region Helpers
        private void UpdateVignetteEffect()
        {
            // The second argument evaluates to 1.0, and the first and third are 0.5.
            SceneImage.sceneImage.SetVignetteEffect(0.5f, 0.5f+0.5f, 0.5f);
        }

        private void UpdateSceneBackground(int aIndex)
        {
            SceneImage.SetBackgroundImage(aIndex);
        }
        #endregion
    }
}
