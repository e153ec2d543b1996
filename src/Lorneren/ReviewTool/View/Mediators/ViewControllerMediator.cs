using System;
using System.Collections.Generic;
using Lorneren.Bikes.View.Components.Cameras;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.Bikes.View.Enums;
using Lorneren.ReviewTool.Model.Enums;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Creates a ViewController at register time, active only while the review screen shows. It
	/// takes the loaded bike and the camera presets, and relays its scene texture changes.
	/// </summary>
	public class ViewControllerMediator : BaseMediator
	{
		public new const string NAME = "ViewControllerMediator";

		private ViewController _ViewController;

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>(base.ListNotificationInterests)
				{
					ApplicationNotifications.BikeModelChanged,
					ApplicationNotifications.SetCameraTransform
				};
			}
		}

		public ViewControllerMediator()
			: base(NAME)
		{
		}

		public override void OnRegister()
		{
			ViewState = ApplicationState.Review;

			GameObject objViewController = new GameObject("ViewController");
			ViewComponent = _ViewController = objViewController.AddComponent<ViewController>();
			// Inactive from the start so nothing renders before the review screen shows.
			_ViewController.gameObject.SetActive(false);

			_ViewController.ObjectWentOutOfView += HandleObjectWentOutOfView;
			_ViewController.SceneTextureChanged += HandleSceneTextureChanged;
		}

		public override void HandleNotification(INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case ApplicationNotifications.BikeModelChanged:
					// A null model is ignored so the current BikeInstance is kept.
					if (aNotification.Body != null)
					{
						_ViewController.BikeInstance = (GameObject)aNotification.Body;
					}
					break;

				case ApplicationNotifications.SetCameraTransform:
					_ViewController.SetInteractionMode(InteractionMode.Explore, (CameraTransform)aNotification.Body);
					break;

				default:
					base.HandleNotification(aNotification);
					break;
			}
		}

		public override void ShowView()
		{
			// Activated before switching mode and quality, since the camera controllers only act
			// while the object is active.
			_ViewController.gameObject.SetActive(true);
			_ViewController.RenderingMode = RenderingMode.Explore;
			_ViewController.InteractionMode = InteractionMode.Explore;
			_ViewController.SetQuality(QualitySettings.names.Length - 1);
		}

		public override void HideView()
		{
			_ViewController.InteractionMode = InteractionMode.None;
			_ViewController.SetQuality(0);
			_ViewController.gameObject.SetActive(false);
		}

		private void HandleObjectWentOutOfView(object aSender, EventArgs aEventArgs)
		{
			_ViewController.CenterView();
		}

		private void HandleSceneTextureChanged(object aSender, EventArgs aEventArgs)
		{
			SendNotification(ApplicationNotifications.SceneTextureChanged, _ViewController.SceneTexture);
		}
	}
}
