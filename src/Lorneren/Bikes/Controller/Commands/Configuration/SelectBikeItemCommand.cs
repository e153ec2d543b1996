/*
 * Applies an add, a remove or a color change to the current bike. It wraps the bike held by
 * BikeProxy in an AccessoriesModel, wires three callbacks, and dispatches on the notification
 * name, with the body as the item SKU. The model reports conflicts through a callback that raises
 * a notification panel and relays the user's yes or no back. Item and color updates store the
 * resulting bike in BikeProxy. Any other notification name does nothing once the callbacks are
 * wired.
 */
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Core.Model.Enums;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Configuration
{
    public class SelectBikeItemCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            var TheAccessoriesModel = new AccessoriesModel(((BikeProxy)(Facade.RetrieveProxy("BikeProxy"))).Bike);
            // The callbacks are assigned before the switch, so any callback the model raises from
            // a Try call has a handler.
            TheAccessoriesModel.OnBikeConflict = new HandleBikeConflict(HandleOnBikeConflict);
            TheAccessoriesModel.OnBikeItemUpdate = new HandleBikeItemUpdate(HandleOnBikeItemUpdate);
            TheAccessoriesModel.OnBikeColorUpdate = new HandleBikeColorUpdate(HandleOnBikeColorUpdate);

            var TheItemSKU = (string)aNotification.Body;

            switch (aNotification.Name)
            {
                case "AddItem":
                    {
                        TheAccessoriesModel.TryAddItem(TheItemSKU);
                        break;
                    }
                case "RemoveItem":
                    {
                        TheAccessoriesModel.TryRemoveItem(TheItemSKU);
                        break;
                    }
                case "SetColor":
                    {
                        TheAccessoriesModel.TryChangeColor(TheItemSKU);
                        break;
                    }
            }
        }

        /// <summary>
        /// The response handler only forwards the user's choice to the model's callback, so the
        /// model decides whether to go ahead.
        /// </summary>
        private void HandleOnBikeConflict(NotificationType aNotificationType, object aItem, object aConflict, System.Action<bool> aCallback)
        {
            Facade.SendNotification("RequestNotificationPanel", new NotificationRequestVO()
            {
                NotificationType = aNotificationType,
                ResponseHandler = (yesNo) =>
                {
                    aCallback(yesNo);
                },
                NotificationTarget = aItem,
                NotificationConflict = aConflict
            });
        }

        /// <summary>
        /// Saves the bike with the flag true, announces the changed item, then tracks analytics.
        /// The event is AddPart when the item is now among the accessories or is the bike's pack,
        /// and RemovePart otherwise. The label joins the variant name and the item's SKU for the
        /// current color with " | ".
        /// </summary>
        private void HandleOnBikeItemUpdate(BikeVO aBike, BikeItemVO aItem)
        {
            ((BikeProxy)Facade.RetrieveProxy("BikeProxy")).SetBike(aBike, true);
            SendNotification("BikeItemChanged", aItem);

            string TheType = (aBike.Accessories.Contains(aItem) || aBike.Pack == aItem) ? "AddPart" : "RemovePart";
            string TheSKU = Model.Proxies.Analytics.AnalyticsProxy.GetVariantName(null) + " | " + aItem.GetSKU(aBike.Color.ID);
            Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("Configurator", TheType, TheSKU);
        }

        private void HandleOnBikeColorUpdate(BikeVO aBike, ColorMapVO aItem)
        {
            BikeProxy TheBikeProxy = (BikeProxy)Facade.RetrieveProxy("BikeProxy");
            // Keeps the proxy's existing IsMyBike value, where item updates pass true.
            TheBikeProxy.SetBike(aBike, TheBikeProxy.IsMyBike);
        }
    }
}
