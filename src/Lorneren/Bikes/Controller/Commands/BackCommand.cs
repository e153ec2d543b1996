/*
 * Maps a back press onto the next application or menu state. Execute reads the current state from
 * the application proxy and sends configuration sub-states to HandleConfigurationState, which
 * steps back one level. Other states either toggle the menu or return to an earlier state. The
 * command never sets state itself: every branch sends a SetApplicationState or SetMenuState
 * notification, and the commands registered for those names apply the change.
 */
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;

using PureMVC.Interfaces;
using PureMVC.Patterns;

using UnityEngine;
using Lorneren.Bikes.Model.VO;

namespace Lorneren.Bikes.Controller.Commands
{
    /// <summary>
    /// Back Command
    /// 
    /// </summary>
    public class BackCommand : SimpleCommand
    {
        /// <summary>
        /// Execute logic for this command
        /// </summary>
        /// <param name="notification"></param>
        public override void Execute(INotification notification)
        {
            base.Execute(notification);

            ApplicationProxy theApplicationProxy = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);
            LocalizationProxy theLocalizationProxy = (LocalizationProxy)Facade.RetrieveProxy(LocalizationProxy.NAME);

            //If we're in a sub configure state, we go back one state to let the user navigate more easily
            if (ApplicationProxy.IsConfigState(theApplicationProxy.State))
            {
                // Configuration states are handled here first, so the switch below never sees
                // them.
                HandleConfigurationState(theApplicationProxy.State);
            }
            else
            {
                switch (theApplicationProxy.State)
                {
                    case ApplicationState.AR:
                    case ApplicationState.Categories:
                        // In AR and Categories only the hard back notification leaves the screen,
                        // returning to the proxy's last state. A plain back press toggles the menu
                        // instead, so a closed menu is sent Open and an open one Close.
                        if (notification.Name == Constants.HardBack)
                            SendNotification(Constants.SetApplicationState, theApplicationProxy.GetLastState());
                        else
                            SendNotification(Constants.SetMenuState, theApplicationProxy.Menu == MenuState.Close ? MenuState.Open : MenuState.Close);
                        break;
                    case ApplicationState.Models:
                        SendNotification(Constants.SetApplicationState, ApplicationState.RangeSelect);
                        break;
                    case ApplicationState.Explore:
                        // In kiosk mode Explore is never left on back and the menu toggles
                        // instead. Otherwise the bike index is reset to 0 before the app returns
                        // to range selection.
                        if (theLocalizationProxy.KioskMode)
                            SendNotification(Constants.SetMenuState, theApplicationProxy.Menu == MenuState.Close ? MenuState.Open : MenuState.Close);
                        else
                        {
                            theApplicationProxy.BikeIndex = 0;
                            SendNotification(Constants.SetApplicationState, ApplicationState.RangeSelect);
                        }
                        break;
                    // Any state not listed above, RangeSelect for example, returns to whatever
                    // GetLastState reports.
                    default:
                        SendNotification(Constants.SetApplicationState, theApplicationProxy.GetLastState());
                        break;
                }
            }
        }

        /// <summary>
        /// Steps back one level within configuration. Configure returns to Explore. Colour and
        /// category list return to Configure when the product data proxy reports the model as
        /// configurable, and to Explore otherwise. Details return to the base state stored on the
        /// configure proxy, and pack detail returns to the pack list. A configuration state not
        /// listed here sends nothing, so the back press has no effect.
        /// </summary>
        protected void HandleConfigurationState(ApplicationState state)
        {
            //If its from Bike, we just show the explore mode with the bigger menu
            ProductDataProxy theProductDataProxy = (ProductDataProxy)Facade.RetrieveProxy(ProductDataProxy.NAME);
            ConfigureProxy theConfigureProxy = (ConfigureProxy)Facade.RetrieveProxy(ConfigureProxy.NAME);
            switch (state)
            {
                case ApplicationState.Configure:
                    SendNotification(Constants.SetApplicationState, ApplicationState.Explore);
                    break;
                case ApplicationState.ConfigureColor:
                case ApplicationState.ConfigureCategoryList:
                    if (theProductDataProxy.IsModelConfigurable(""))
                        SendNotification(Constants.SetApplicationState, ApplicationState.Configure);
                    else
                        SendNotification(Constants.SetApplicationState, ApplicationState.Explore);
                    break;
                case ApplicationState.ConfigureDetails:
                    SendNotification(Constants.SetApplicationState, theConfigureProxy.ConfigureDetailsBaseState);
                    break;
                case ApplicationState.ConfigurePacksDetail:
                    SendNotification(Constants.SetApplicationState, ApplicationState.ConfigurePacksList);
                    break;
            }
        }
    }
}
