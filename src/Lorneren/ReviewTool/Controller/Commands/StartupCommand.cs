using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.Controller.Commands.Prepare;

namespace Lorneren.ReviewTool.Controller.Commands
{
	/// <summary>
	/// A MacroCommand executed when app starts, add subcommands here.
	/// </summary>
	public class StartupCommand : MacroCommand
	{
		/// <summary>
		/// Controller, model, view, then start; later steps retrieve proxies and mediators
		/// registered by the earlier ones.
		/// </summary>
		protected override void InitializeMacroCommand()
		{
			AddSubCommand( typeof(PrepareControllerCommand) );
			AddSubCommand( typeof(PrepareModelCommand) );
			AddSubCommand( typeof(PrepareViewCommand) );
			AddSubCommand( typeof(ApplicationStartedCommand ));
		}
	}
}
