/*
 * Stores the state carried by a RenderServer.SetApplicationState notification in ApplicationProxy.
 */
using Lorneren.RenderServer.Model.Enums;
using Lorneren.RenderServer.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.RenderServer.Controller.Commands
{
    public class SetApplicationStateCommand : SimpleCommand
    {
        private ApplicationProxy theApplicationProxy { get { return (Facade.RetrieveProxy("ApplicationProxy") as ApplicationProxy); } }

        public override void Execute(INotification notification)
        {
            base.Execute(notification);

            // The body must be a boxed ApplicationState; null or another type throws on unboxing.
            theApplicationProxy.State = (ApplicationState)notification.Body;
        }
    }
}
