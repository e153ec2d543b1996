/*
 * Registers the model proxies that the ReviewTool commands look up by name, such as
 * ReviewManagementProxy and AnnotationsProxy. It expects the notification body to be the
 * application behaviour, which ApplicationProxy receives. The proxies must be registered before
 * any command that retrieves them runs.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.View.Mediators;
using Lorneren.ReviewTool.View.Components;
using Lorneren.Bikes.View.Components.Loading;
using UnityEngine;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Mediators;

namespace Lorneren.ReviewTool.Controller.Commands.Prepare
{
    public class PrepareModelCommand : SimpleCommand
    {
        override public void Execute(INotification aNote)
        {
            // Explicit cast: a body of another type throws, while a null body passes null to
            // ApplicationProxy.
            Facade.RegisterProxy (new ApplicationProxy ((ApplicationBehaviour)aNote.Body));
            Facade.RegisterProxy (new CameraDataProxy ());
            Facade.RegisterProxy (new JSONProxy ());
            Facade.RegisterProxy (new AssetBundlesProxy ());
            Facade.RegisterProxy (new TexturesProxy ());
            Facade.RegisterProxy (new ReviewManagementProxy ());
			Facade.RegisterProxy(new AnnotationsProxy());
        }
    }
}
