using Lorneren.Bikes.Controller.Commands.Prepare;
using Lorneren.Bikes.Controller.Commands.Share;

using PureMVC.Interfaces;
using PureMVC.Patterns;


namespace Lorneren.Bikes.Controller.Commands
{
    /**
	* A MacroCommand executed when the application starts.
	* 
	* Registers CommandName with the Model and View,
	* and then invokes the Subcommands.
	*/
    public class StartupCommand : MacroCommand
    {
        /**
		* Initialize the Macrocommand
		*/
        protected override void InitializeMacroCommand()
        {
            //
            // The Controller, Model and View were not instantiated by the Multitoncore's initialize functions (that was just an override)
            // So we should get around to instantiating those here
            //
            AddSubCommand(typeof(PrepareControllerCommand));
            // Order matters: commands are registered first, so the model and view can send
            // notifications while they are being set up.
            AddSubCommand(typeof(PrepareModelCommand));
            AddSubCommand(typeof(PrepareViewCommand));

            // Runs last, once proxies and mediators exist, because it retrieves them to start
            // loading.
            AddSubCommand(typeof(LogApplicationStartedCommand));
        }
    }
}
