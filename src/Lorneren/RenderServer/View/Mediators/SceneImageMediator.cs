/*
 * Puts the current scene texture on a SceneImage component. On SceneTextureChanged, which
 * ViewControllerMediator sends with its controller's texture, it assigns the notification body as
 * the image's texture. Every other notification goes to the base mediator.
 */
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.RenderServer.View.Mediators
{
    public class SceneImageMediator : BaseMediator
    {
		#region Constants

        public new const String NAME = "SceneImageMediator";

		#endregion

		#region Properties

        public SceneImage SceneImage
        {
            get { return ViewComponent as SceneImage; }
        }

		public override IEnumerable<String> ListNotificationInterests
		{
			get 
			{
				return new List<String>(base.ListNotificationInterests)
				{
                    "SceneTextureChanged",
                    "ApplicationStateChanged"
                };
			}    
		}

		#endregion
        
		#region Constructor

        public SceneImageMediator(SceneImage aSceneImage) 
			: base(NAME, aSceneImage)
		{
		}
        
		#endregion
        
		#region Public methods

		public override void OnRegister()
        {
            // Registration only warns when no SceneImage is set; later notifications then skip the
            // assignment.
            if (SceneImage == null) {
                Debug.LogWarning("No SceneImage assigned.");
            }
        }

        public override void HandleNotification(INotification aNotification)
        {
            String name = aNotification.Name;

            if (name == "SceneTextureChanged") {

                if (SceneImage != null) {
                    // A body that is not a Texture yields null, which clears the image.
                    SceneImage.Texture = aNotification.Body as Texture;

                }

            } else {

                base.HandleNotification(aNotification);
            }

        }

        #endregion

        #region Private methods

        private void UpdateVignetteEffect()
        {
            SceneImage.SetVignetteEffect(0.5f, 1f, 0.5f);
        }

        #endregion
    }
}
