using System.Collections.Generic;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.View.Components;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Base class for review tool mediators. Each one belongs to one application state
	/// (ViewState): its view is shown when the application enters that state and hidden on any
	/// other state. It also looks up the shared proxies by name.
	/// </summary>
	public class BaseMediator : Mediator
	{
		protected ApplicationState ViewState
		{
			get;
			set;
		}

		protected ApplicationProxy TheApplicationProxy
		{
			get { return Facade.RetrieveProxy("ApplicationProxy") as ApplicationProxy; }
		}

		protected ReviewManagementProxy TheReviewManagementProxy
		{
			get { return Facade.RetrieveProxy("ReviewManagementProxy") as ReviewManagementProxy; }
		}

		protected AnnotationsProxy TheAnnotationsProxy
		{
			get { return Facade.RetrieveProxy("AnnotationsProxy") as AnnotationsProxy; }
		}

		/// <summary>
		/// Registered under "LoadAssetBundlesProxy", which does not match its type name.
		/// </summary>
		protected AssetBundlesProxy TheAssetBundlesProxy
		{
			get { return Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy; }
		}

		public BaseMediator(string aName)
			: base(aName)
		{
		}

		public BaseMediator(string aName, object aViewComponent)
			: base(aName, aViewComponent)
		{
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				// Extends the base list, so subclasses that add interests keep the state change.
				return new List<string>(base.ListNotificationInterests)
				{
					ApplicationNotifications.ApplicationStateChanged
				};
			}
		}

		public override void HandleNotification(INotification aNotification)
		{
			base.HandleNotification(aNotification);

			switch (aNotification.Name)
			{
				case ApplicationNotifications.ApplicationStateChanged:
					HandleStateChanged((ApplicationState)aNotification.Body);
					break;
			}
		}

		public virtual void HandleStateChanged(ApplicationState aState)
		{
			if (aState == ViewState)
			{
				ShowView();
			}
			else
			{
				HideView();
			}
		}

		/// <summary>
		/// The default show and hide act on a view component that is an IViewComponent; mediators
		/// with another kind of view override both.
		/// </summary>
		public virtual void ShowView()
		{
			((IViewComponent)ViewComponent).Show();
		}

		public virtual void HideView()
		{
			((IViewComponent)ViewComponent).Hide();
		}
	}
}
