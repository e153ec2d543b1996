/*
 * Forwards load progress to the loading panel and hides the panel once the application reaches the
 * Categories, Models or CountrySelect state. The panel is passed into the constructor and kept in
 * a field instead of being registered as the view component.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.View.Components.Loading;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class LoadingPanelMediator : BaseMediator
	{
		public new const string NAME = "LoadingPanelMediator";

		protected LoadingPanel TheLoadingPanel;
		public override IEnumerable<string> ListNotificationInterests { get { return new List<string> { "ApplicationStateChanged", "DataLoadedProgress" }; } }

		public LoadingPanelMediator(LoadingPanel theLoadingPanel) : base(NAME)
		{
			TheLoadingPanel = theLoadingPanel;
		}

		public override void HandleNotification(INotification notification)
		{
			base.HandleNotification(notification);

			switch (notification.Name)
			{
				case "DataLoadedProgress":
					// The body has to be a boxed float, because the unboxing cast fails for any
					// other type.
					HandleProgress((float)notification.Body);
					break;

				case "ApplicationStateChanged":
					// The check reads the state from the proxy, not from the notification body.
					// Any other state leaves the panel as it is.
					if (TheApplicationProxy.State == ApplicationState.Categories ||
						TheApplicationProxy.State == ApplicationState.Models ||
						TheApplicationProxy.State == ApplicationState.CountrySelect)
					{
						TheLoadingPanel.Hide(true);
					}
					break;
			}
		}

		void HandleProgress(float percentage)
		{
			TheLoadingPanel.SetProgress(percentage);
		}
	}
}
