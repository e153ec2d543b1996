/*
 * Runs the startup steps in order with the same notification: commands first so later
 * notifications have handlers, then proxies, then mediators, then the start of loading.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.RenderServer.Controller.Commands.Prepare
{
    public class StartupCommand : MacroCommand
    {
        protected override void InitializeMacroCommand()
        {
            AddSubCommand(typeof(PrepareControllerCommand));
            AddSubCommand(typeof(PrepareModelCommand));
            AddSubCommand(typeof(PrepareViewCommand));
            AddSubCommand(typeof(ApplicationStartedCommand));
        }
    }
}
