/*
 * Handles the startup state step with an empty Execute, so it does no work.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Prepare
{
    public class PrepareStateCommand : SimpleCommand
    {
        public override void Execute (INotification aNote)
		{
        }
    }
}
