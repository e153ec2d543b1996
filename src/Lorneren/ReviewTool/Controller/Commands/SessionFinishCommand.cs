/*
 * Finishes a review session in two steps. The request shows the activity indicator under the key
 * "finish" and asks ReviewManagementProxy to mark the session finished. The completion
 * notification hides that indicator and returns to the session list. Both steps are separate
 * notifications, each handled by a new instance of this command.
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
	public class SessionFinishCommand : SimpleCommand
    {
        override public void Execute(INotification aNotification)
        {
            Debug.LogWarning("SessionFinishCommand -> " + aNotification.Name);

            base.Execute(aNotification);

            switch(aNotification.Name)
            {
                case "ReviewTool.RequestSessionFinish":
                    {
                        // A direct cast: a body of another type throws, while null reaches the
                        // guard below.
                        HandleSessionRequestFinish((Session)aNotification.Body);
                    }
                    break;
                
                case "ReviewTool.SessionFinished":
                    {
                        HandleSessionFinished();
                    }
                    break;
            }
        }

        private void HandleSessionRequestFinish(Session aSession)
        {
            // A null session returns before the indicator is shown, so no hide is needed for it.
            if(aSession == null)
            {
                return;
            }

            SendNotification("ShowActivityIndicator", "finish");

            ReviewManagementProxy _ReviewManagementProxy = ((ReviewManagementProxy)Facade.RetrieveProxy("ReviewManagementProxy"));
            _ReviewManagementProxy.SetSessionFinished(aSession);
        }

        private void HandleSessionFinished()
        {
            // Uses the same key as the show in HandleSessionRequestFinish, so that indicator is
            // the one hidden.
            SendNotification("HideActivityIndicator", "finish");
            SendNotification("ReviewTool.SetApplicationState", ApplicationState.SessionList);
        }
    }
}
