/*
 * Logs the name of each notification it is executed for and does nothing else.
 */
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Controller.Commands
{
	/// <summary>
	/// Declared with no access modifier, so the class is internal to its assembly.
	/// </summary>
	class UpdateSessionItemConfigurationCommand : SimpleCommand
    {
		override public void Execute(INotification notification)
		{
            base.Execute(notification);

			Debug.LogWarning("UpdateSessionItemConfigurationCommand: " + notification.Name);
		}
	}
}
