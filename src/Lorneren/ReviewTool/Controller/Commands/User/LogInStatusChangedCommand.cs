/*
 * Turns each login status into a visible result. Empty-field and invalid-credential states show an
 * error dialog, with one message for each group. INIT and LOGOUT send the application to the Login
 * state, and a successful login sends it to the session list. Any state not named in a case has no
 * effect.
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
	public class LogInStatusChangedCommand : SimpleCommand
    {
		override public void Execute(INotification aNotification)
		{
			Debug.LogWarning("LogInStatusChangedCommand -> " + aNotification.Name);

            base.Execute(aNotification);

            // The body is unboxed directly, so it must be a LoginState; any other body throws.
            switch ((LoginState)aNotification.Body)
            {
                case LoginState.LOGIN_VALIDATION_EMPTY_EMAIL_PASSWORD:
                case LoginState.LOGIN_VALIDATION_EMPTY_EMAIL:
                case LoginState.LOGIN_VALIDATION_EMPTY_PASSWORD:
                    // All three empty-field states share one message, so the user is not told
                    // which field is missing.
                    ShowNotification("Please enter an email and password.");
                    break;
                case LoginState.LOGIN_VALIDATION_INVALID_EMAIL:
                // Invalid-credential states also share a single message, which does not say
                // whether the email or the password was wrong.
                case LoginState.LOGIN_VALIDATION_INVALID_PASSWORD:
                case LoginState.LOGIN_VALIDATION_INVALID_EMAIL_EMPTY_PASSWORD:
                    ShowNotification("Invalid email and/or password combination.");
                    break;

                // INIT and LOGOUT lead to the same Login screen.
                case LoginState.INIT:
                case LoginState.LOGOUT:
                    SendNotification("ReviewTool.SetApplicationState", ApplicationState.Login);
                    break;
                
                case LoginState.LOGIN_SUCCESSFUL:
                    SendNotification("ReviewTool.SetApplicationState", ApplicationState.SessionList);
                    break;
			}
        }

        protected void ShowNotification(string aMessage)
        {
            // An error dialog with a single OK button and no second button set.
            SendNotification("ReviewTool.ShowDialog", new DialogVO() { Title = "ERROR", Body = aMessage, Btn1Active = true, Btn1Label = "OK" });
        }
    }
}
