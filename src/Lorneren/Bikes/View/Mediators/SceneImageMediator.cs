/*
 * Controls the scene background image. A bike change swaps the container's background sprite by
 * the bike's range and broadcasts the new sprite. Scene texture notifications replace the image's
 * texture. The image is switched off in the range menu and range select states, and the vignette
 * strength follows whether a bike feature is active in Explore. During AR the container background
 * is hidden and noise is added; on AR stopping or stopped both are restored.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using Lorneren.Bikes.Model.Proxies;
using Vuforia;
using Lorneren.Bikes.Model.VO.API;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class SceneImageMediator : BaseMediator
	{

		#region Constants
		public const string NAME = "SceneImageMediator";

		#endregion


		#region variables

		public SceneImage SceneImage
		{
			get { return ViewComponent as SceneImage; }
		}

		public SceneImageContainer SceneImageContainer
		{
			// Searched up the hierarchy from the SceneImage's game object on each access, so it
			// requires SceneImage to be non-null.
			get { return SceneImage.gameObject.GetComponentInParent<SceneImageContainer>(); }
		}


		public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                    {
					"ARStarted",
					ARStoppingNotification,
					ARStoppedNotification,
					BikeChangedNotification,
					SceneTextureChangedNotification,
					BikeFeatureChangedNotification,
					ApplicationStateChangeNotification,
                    };
            }
        }

		#endregion


		#region Constructors

		public SceneImageMediator(SceneImage aSceneImage) : base(NAME, aSceneImage)
		{
		}


		#endregion


		#region Overrides

		/// <summary>
		/// Only warns; most handlers below still dereference SceneImage.
		/// </summary>
		public override void OnRegister()
		{
			if(SceneImage == null)
			{
				Debug.LogWarning("No SceneImage assigned.");
			}
		}

        public override void HandleNotification(INotification aNotification)
        {
            string aName = aNotification.Name;

            switch (aName)
            {
				case BikeChangedNotification:
						HandleBikeChanged ();
					break;
				case SceneTextureChangedNotification:
					if (SceneImage != null) 
					{
						// A body that is not a Texture becomes null through the as cast and is
						// assigned as such.
						SceneImage.Texture = aNotification.Body as Texture;
					}
					break;
				case ApplicationStateChangeNotification:
						HandleStateChanged ((ApplicationState) aNotification.Body);
					break;
                case BikeFeatureChangedNotification:
                        UpdateVignetteEffect();
					break;
				case "ARStarted":
					SceneImageContainer.backgroundImage.gameObject.SetActive(false);
					SceneImage.SetNoiseAmount(20.0f);
					break;
				case ARStoppingNotification:
				case ARStoppedNotification:
                    Debug.Log("Stopping");
					SceneImageContainer.backgroundImage.gameObject.SetActive(true);
					SceneImage.SetNoiseAmount(0);
					break;
            }
        }
		#endregion

		#region variables

		/// <summary>
		/// Needs both a bike and its model. A model with no known range is ignored.
		/// </summary>
		private void HandleBikeChanged()
		{
			if (TheBikeProxy.Bike != null && TheBikeProxy.Bike.Model != null) {
				BikeRangeVO aRangeVO = TheProductDataProxy.GetRangeByBikeID (TheBikeProxy.Bike.Model);
				if (aRangeVO == null) {
					return;
				}

				Debug.Log ("Range VO ID : " + aRangeVO.Id);
				// Enum.Parse accepts a BikeRange member name or a numeric string, and the enum
				// value becomes the background index. For example, an Id of "2" gives index 2. An
				// Id matching neither throws ArgumentException.
				UpdateSceneBackground ((int) Enum.Parse (typeof(BikeRange), aRangeVO.Id));
			}
		}

		private void HandleStateChanged(ApplicationState aState)
		{
			// Checks the proxy's current state rather than the aState argument.
			if (TheApplicationProxy.State == ApplicationState.RangeMenu || TheApplicationProxy.State == ApplicationState.RangeSelect) 
			{
				SceneImage.gameObject.SetActive (false);
			} 
			else 
			{
				SceneImage.gameObject.SetActive (true);
				UpdateVignetteEffect();
			}
		}

        private void UpdateVignetteEffect()
        {
            // Uses the stronger vignette only when a feature is selected in Explore; every other
            // case uses the default values.
            if(!string.IsNullOrEmpty(TheBikeProxy.BikeFeature) && TheApplicationProxy.State == ApplicationState.Explore)
            {
                SceneImage.SetVignetteEffect(1.0f, 0.75f, 0.6f);
            }
            else
            {
				SceneImage.SetVignetteEffect(0.5f, 1.0f, 0.5f);
            }
        }

		/// <summary>
		/// The container picks the sprite for the index, and the sprite is broadcast so other
		/// listeners can match the background.
		/// </summary>
		private void UpdateSceneBackground(int aIndex)
		{
			var bgSprite = SceneImageContainer.SetBackgroundImage (aIndex);
			SendNotification (BackgroundImageChangedNotification, bgSprite);
		}

		#endregion
	}
}
