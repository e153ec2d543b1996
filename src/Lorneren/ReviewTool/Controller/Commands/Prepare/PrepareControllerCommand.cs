/*
 * Maps each ReviewTool notification name to the command type that handles it. For each mapped
 * notification, PureMVC creates a fresh instance of the command type and calls Execute, so a
 * command mapped to several names switches on the notification name. A notification sent before
 * this runs reaches no command. Names are matched exactly, including case.
 */
using Lorneren.ReviewTool.Controller.Commands.User;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.ReviewTool.Controller.Commands.Prepare
{
	public class PrepareControllerCommand : SimpleCommand
    {
		override public void Execute( INotification aNote )
		{
            // The request to load data runs DataLoadedCommand.
            Facade.RegisterCommand("ReviewTool.RequestLoadData", typeof(DataLoadedCommand));
            Facade.RegisterCommand("ReviewTool.SetApplicationState", typeof(SetApplicationStateCommand));
            Facade.RegisterCommand("ReviewTool.LogInUser", typeof(LogInCommand));
            Facade.RegisterCommand("ReviewTool.LogOutUser", typeof(LogoutCommand));
			Facade.RegisterCommand("ReviewTool.CheckLoginStatus", typeof(CheckLoginStatus));
			// Both this name and CheckLoginStatus run the same CheckLoginStatus class.
			// LogoutCommand sends this with a null body, while UserChangedCommand sends it with
			// the user.
			Facade.RegisterCommand("ReviewTool.SaveLoginData", typeof(CheckLoginStatus));
            Facade.RegisterCommand("ReviewTool.UserChanged", typeof(UserChangedCommand));
            Facade.RegisterCommand("ReviewTool.LoginStatusChanged", typeof(LogInStatusChangedCommand));
            
            Facade.RegisterCommand("ReviewTool.ReviewManagerAPIError", typeof(ReviewManagerAPIError));
            
            // Five names share SelectSessionCommand: the selection request, the session change and
            // update, and the two loading milestones. "AssetManifestLoaded" is the only one
            // without the ReviewTool prefix.
            Facade.RegisterCommand("ReviewTool.RequestSelectSession", typeof(SelectSessionCommand));
            Facade.RegisterCommand("ReviewTool.SelectedSessionChanged", typeof(SelectSessionCommand));
            Facade.RegisterCommand("ReviewTool.SelectedSessionUpdated", typeof(SelectSessionCommand));
            Facade.RegisterCommand("AssetManifestLoaded", typeof(SelectSessionCommand));
            Facade.RegisterCommand("ReviewTool.BikeModelLoaded", typeof(SelectSessionCommand));
            
            // The request and the change notification both go to SelectSessionItemCommand, which
            // sets the item on the first and applies its configuration on the second.
            Facade.RegisterCommand("ReviewTool.RequestSelectSessionItem", typeof(SelectSessionItemCommand));
            Facade.RegisterCommand("ReviewTool.SelectedSessionItemChanged", typeof(SelectSessionItemCommand));
            
            // The save request and the created notification share one command type, which tells
            // them apart by name.
            Facade.RegisterCommand("ReviewTool.RequestSaveSessionItemStatus", typeof(SaveSessionItemStatusCommand));
            Facade.RegisterCommand("ReviewTool.SessionItemStatusCreated", typeof(SaveSessionItemStatusCommand));

            // Session assign user
			Facade.RegisterCommand("ReviewTool.requestAssignUserToSession", typeof(RequestAssignUserToSessionCommand));

            // Request and completion of a session finish both run SessionFinishCommand; the
            // completion hides the "finish" activity indicator and returns to the session list.
            Facade.RegisterCommand("ReviewTool.RequestSessionFinish", typeof(SessionFinishCommand));
            Facade.RegisterCommand("ReviewTool.SessionFinished", typeof(SessionFinishCommand));

            Facade.RegisterCommand("ReviewTool.RequestAddAnnotation", typeof(RequestAddAnnotationCommand));

            Facade.RegisterCommand("ReviewTool.RequestApproveSessionItem", typeof(RequestApproveSessionItemCommand));

            Facade.RegisterCommand("ReviewTool.RequestSetCameraPreset", typeof(RequestSetCameraPresetCommand));
        }
	}
}
