/*
 * Sets where the application goes after the current user changes. With a user and a registered
 * ApplicationProxy, it saves the login data and opens the session list. Otherwise, as with the
 * null body LogoutCommand sends, it returns to Login.
 */
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Controller.Commands.User
{
	public class UserChangedCommand : SimpleCommand
    {
		override public void Execute(INotification aNotification)
		{
			Debug.LogWarning("UserChangedCommand -> " + aNotification.Name);

            base.Execute(aNotification);

            UserVO lUser = aNotification.Body as UserVO;

            ApplicationProxy _ApplicationProxy = Facade.RetrieveProxy("ApplicationProxy") as ApplicationProxy;
            
            // Both must be present; a missing ApplicationProxy also sends the application to
            // Login, even when there is a user.
            if (null != lUser && null != _ApplicationProxy)
            {
                // Saving happens before the state change, so CheckLoginStatus sees the user before
                // the session list opens.
                SendNotification("ReviewTool.SaveLoginData", lUser);
                SendNotification("ReviewTool.SetApplicationState", ApplicationState.SessionList);
            } else {

                SendNotification("ReviewTool.SetApplicationState", ApplicationState.Login);
            }
		}
	}
}
