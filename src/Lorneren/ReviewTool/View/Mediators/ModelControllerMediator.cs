using System.Collections.Generic;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Loads the session's bike bundle into a ModelController and shows the parts of the selected
	/// item. Only the view controller renders the model, so the application state is not followed.
	/// </summary>
	public class ModelControllerMediator : BaseMediator
	{
		public new const string NAME = "ModelControllerMediator";

		private ModelController _ModelController;

		/// <summary>
		/// Parts of the selected item; kept so a model that finishes loading later shows them.
		/// </summary>
		private List<string> _Parts = new List<string>();

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>
				{
					ApplicationNotifications.RequestUpdateBike,
					ApplicationNotifications.UpdateBikeConfig
				};
			}
		}

		public ModelControllerMediator()
			: base(NAME)
		{
		}

		public override void OnRegister()
		{
			GameObject objModelController = new GameObject("ModelController");
			_ModelController = objModelController.AddComponent<ModelController>();
		}

		public override void HandleNotification(INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case ApplicationNotifications.RequestUpdateBike:
					HandleRequestUpdateBike((string)aNotification.Body);
					break;

				case ApplicationNotifications.UpdateBikeConfig:
					_Parts = (List<string>)aNotification.Body;
					_ModelController.UpdateBike(_ModelController.CurrentModel, _Parts);
					break;
			}
		}

		/// <summary>
		/// Replaces the model with the one in the bundle. BikeModelLoaded goes out once it is in
		/// place, also when the bundle fails and the model is looked for in Resources instead.
		/// </summary>
		private void HandleRequestUpdateBike(string aBundleName)
		{
			_ModelController.ClearModel();

			// The handler clears itself after one run so repeated loads do not stack up callbacks.
			_ModelController.OnModelLoaded += delegate ()
			{
				_ModelController.OnModelLoaded = null;
				_ModelController.UpdateBike(aBundleName, _Parts);

				SendNotification(ApplicationNotifications.BikeModelChanged, _ModelController.BikeInstance);
				SendNotification(ApplicationNotifications.BikeModelLoaded);
			};

			// The bundle lookup waits one frame, after ClearModel has run.
			ApplicationBehaviour.Instance.WaitOneFrame(delegate ()
			{
				TheAssetBundlesProxy.GetAssetBundle(aBundleName)
					.Then((aBundle) => { _ModelController.AddModel(aBundle); })
					.Catch((e) => { _ModelController.AddModel(aBundleName); });
			});
		}
	}
}
