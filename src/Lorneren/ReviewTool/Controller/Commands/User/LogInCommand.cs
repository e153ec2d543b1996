/*
 * Checks the login form input when a login is requested. Empty fields are reported by sending
 * LoginStatusChanged with a matching validation state. Only when both email and password are
 * filled in does it call SignIn on ReviewManagementProxy.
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
	public class LogInCommand : SimpleCommand
    {
		override public void Execute(INotification aNotification)
		{
            Debug.LogWarning("LogInCommand -> " + aNotification.Name);

            base.Execute(aNotification);

            switch (aNotification.Name)
            {
				case "ReviewTool.LogInUser":
				{
					// Read with an as-cast; LogIn reads aUser's fields without a null check, so
					// the body must be a UserVO.
					LogIn(aNotification.Body as UserVO);
				}
				break;
			}
		}

        protected void LogIn(UserVO aUser)
        {
            // Both-empty is checked first, so it is reported instead of either single case. For
            // example, email "" with a password filled in gives EMPTY_EMAIL.
            if(string.IsNullOrEmpty(aUser.email) && string.IsNullOrEmpty(aUser.password))
            {
                SendNotification("ReviewTool.LoginStatusChanged", LoginState.LOGIN_VALIDATION_EMPTY_EMAIL_PASSWORD);
            } else if(string.IsNullOrEmpty(aUser.email))
            {
                SendNotification("ReviewTool.LoginStatusChanged", LoginState.LOGIN_VALIDATION_EMPTY_EMAIL);
            } else if(string.IsNullOrEmpty(aUser.password))
            {
                SendNotification("ReviewTool.LoginStatusChanged", LoginState.LOGIN_VALIDATION_EMPTY_PASSWORD);
            }
			else
            {
				ReviewManagementProxy lReviewManagementProxy = Facade.RetrieveProxy ("ReviewManagementProxy") as ReviewManagementProxy;

                // Only reached when both fields are non-empty; the proxy receives the email and
                // password as entered.
                lReviewManagementProxy.SignIn(aUser.email, aUser.password);    
            }
        }
	}
}
