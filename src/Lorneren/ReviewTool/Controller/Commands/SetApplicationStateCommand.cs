using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class SetApplicationStateCommand : SimpleCommand
	{
		#region Properties
		
		private ApplicationProxy theApplicationProxy
		{
			get { return (ApplicationProxy)Facade.RetrieveProxy( "ApplicationProxy" ); }
		}
		#endregion
		
		#region Public Methods
		
		public override void Execute( INotification notification )
		{
			base.Execute( notification );

			// Body is parsed by name, so either an enum value or its exact name string works;
			// unknown names throw.
			ApplicationState newState = (ApplicationState)System.Enum.Parse(typeof(ApplicationState),notification.Body.ToString());
			
			// Notifies only on a real change, so repeating the same state sends nothing. The
			// proxy's State setter announces the change.
			if ( newState != theApplicationProxy.State )
			{
				theApplicationProxy.State = newState;
			}
		}
		#endregion
	}
}
