using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.Controller.Commands.User
{
    public class LogoutCommand : SimpleCommand
    {
        override public void Execute(INotification aNotification)
        {
            Debug.LogWarning("LogoutCommand -> " + aNotification.Name);

            base.Execute(aNotification);

            switch ( aNotification.Name )
            {
                case "ReviewTool.LogOutUser":
                {
                    LogOut();
                }
                break;
            }
        }
        
        /// <summary>
        /// Forgets the signed-in user and token in the proxy, then clears the state in order: login
        /// status, then the current user, then the saved login data (sent as null).
        /// </summary>
        protected void LogOut ()
        {
            ReviewManagementProxy lReviewManagementProxy = Facade.RetrieveProxy("ReviewManagementProxy") as ReviewManagementProxy;
            lReviewManagementProxy.LogOut();

            SendNotification("ReviewTool.LoginStatusChanged", LoginState.LOGOUT);
            SendNotification("ReviewTool.UserChanged", null);
            SendNotification("ReviewTool.SaveLoginData", null);
        }
    }
}
