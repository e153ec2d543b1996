/*
 * On RenderServer.CoreApplicationDestroyed, unregisters the socket, render-request and server
 * proxies; the remaining proxies, commands and mediators stay registered.
 */
using Lorneren.RenderServer.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.RenderServer.Controller.Commands.Prepare
{
    public class DestroyControllerCommand : SimpleCommand
    {
        public override void Execute(INotification aNote)
        {
            base.Execute(aNote);

            Facade.RemoveProxy("WebSocketProxy");
            Facade.RemoveProxy("RenderRequestProxy");
            Facade.RemoveProxy("ServerProxy");
        }
    }
}
