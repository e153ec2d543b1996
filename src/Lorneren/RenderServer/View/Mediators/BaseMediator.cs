/*
 * Base mediator that adds interest in the application state change notification and records the
 * new state in ViewState. Subclasses get shortcuts to two proxies, looked up by name on each
 * access. The ApplicationState carried in the notification body is passed to the virtual
 * HandleStateChanged, which subclasses can override to react to state changes.
 */
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.RenderServer.Model.Proxies;
using Lorneren.Bikes.View.Mediators;
using System.Collections.Generic;
using Lorneren.RenderServer.Model.Enums;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.RenderServer.View.Mediators
{
	public class BaseMediator : Mediator
    {
        protected ApplicationState ViewState
        {
            get;
            set;
        }
        
		protected AssetBundlesProxy TheAssetBundlesProxy
		{
			get
			{
				// Looked up on each read; gives null if nothing is registered as
				// "LoadAssetBundlesProxy" or the registered proxy is not an AssetBundlesProxy.
				return Facade.RetrieveProxy("LoadAssetBundlesProxy") as AssetBundlesProxy;
			}
        }
        
        protected Lorneren.RenderServer.Model.Proxies.ApplicationProxy TheApplicationProxy
        {
            get
            {
                return Facade.RetrieveProxy("ApplicationProxy") as Lorneren.RenderServer.Model.Proxies.ApplicationProxy;
            }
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
                // Copies the base list, so a subclass that overrides this and starts from base
                // gets the state change notification plus its own names.
                IList<string> lList = new List<string>(base.ListNotificationInterests);

                lList.Add("RenderServer.ApplicationStateChanged");

				return lList;
			}
		}

		override public void HandleNotification(INotification notification)
		{
			base.HandleNotification(notification);

            switch (notification.Name)
            {
                case "RenderServer.ApplicationStateChanged":
                {
                    // A direct cast: a body that is not an ApplicationState throws here instead of
                    // giving a default state.
                    HandleStateChanged((ApplicationState)notification.Body);
                }
                break;
			}
		}

        /// <summary>
        /// Overrides should call base, or ViewState stays at the previous state.
        /// </summary>
        virtual public void HandleStateChanged (ApplicationState aState)
		{
            ViewState = aState;
        }
    }
}
