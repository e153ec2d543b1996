/*
 * Handles session item selection in two steps. A selection request stores the item on
 * ReviewManagementProxy as CurrentSessionItem. The item change notification takes that item's
 * configuration and sends its universe as the scene background and its part list as the bike
 * configuration.
 */
using System.Collections.Generic;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class SelectSessionItemCommand : SimpleCommand
    {
		override public void Execute(INotification aNotification)
		{
			Debug.LogWarning("SelectSessionItemCommand -> " + aNotification.Name);

            base.Execute(aNotification);

			switch (aNotification.Name)
            {
                case "ReviewTool.RequestSelectSessionItem":
                    // The body is read with an as-cast; a body that is not a SessionItem becomes
                    // null and is ignored by both handlers.
                    HandleSelectedSessionItem(aNotification.Body as SessionItem);
                    break;
                case "ReviewTool.SelectedSessionItemChanged":
                    HandleSelectedSessionItemChanged(aNotification.Body as SessionItem);
                    break;
                default:
                    break;
            }
		}

        #region SessionItem Handling
        protected void HandleSelectedSessionItem (SessionItem aSessionItem)
        {
            ReviewManagementProxy _ReviewManagementProxy = Facade.RetrieveProxy("ReviewManagementProxy") as ReviewManagementProxy;

            // Items are compared by reference, so selecting the item that is already current, or
            // passing null, changes nothing.
            if(aSessionItem != null && _ReviewManagementProxy.CurrentSessionItem != aSessionItem)
            {
                _ReviewManagementProxy.CurrentSessionItem = aSessionItem;
            }
        }

        protected void HandleSelectedSessionItemChanged(SessionItem aSessionItem)
        {
            // Items without data or configuration send nothing, leaving the background and bike
            // config as they were.
            if(aSessionItem != null && aSessionItem.data != null && aSessionItem.data.configuration != null)
            {
                // The parts are copied into a new list, so receivers do not get the item's own
                // collection.
                List<string> _ActiveParts = new List<string>();

                foreach (string item in aSessionItem.data.configuration.parts)
                {
                    _ActiveParts.Add(item);
                }
                
                // The background is sent before the parts.
                SendNotification("ReviewTool.SetSceneBackground", aSessionItem.data.configuration.universe);
                SendNotification("ReviewTool.UpdateBikeConfig", _ActiveParts);
            }
        }
        #endregion
    }
}
