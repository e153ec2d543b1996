/*
 * Stores the MenuState carried in the notification body on the application proxy; BackCommand
 * sends it to open or close the menu.
 */
using Lorneren.Bikes.Model.Proxies;

using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands
{
    /// <summary>
    /// Set Menu State
    /// </summary>
    public class SetMenuStateCommand : SimpleCommand
    {
        public override void Execute(INotification aNotification)
        {
            ApplicationProxy aAppProxy = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);
            // This unboxing cast throws if the body is not a MenuState.
            aAppProxy.Menu = (Model.Enums.MenuState)aNotification.Body;
        }
    }
}
