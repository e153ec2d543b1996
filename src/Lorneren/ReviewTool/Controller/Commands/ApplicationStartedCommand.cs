/*
 * Starts the data load after startup: a coroutine run on the application proxy waits one frame,
 * then shows the activity indicator and requests the load.
 */
using System.Collections;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.Model.Proxies;

namespace Lorneren.ReviewTool.Controller.Commands
{
	public class ApplicationStartedCommand : SimpleCommand
	{
		#region Properties
		
		private ApplicationProxy theApplicationProxy
		{
			get { return (ApplicationProxy)Facade.RetrieveProxy( "ApplicationProxy" ); }
		}
		#endregion
		
		#region Public Methods
		
		public override void Execute( INotification aNote )
		{
			theApplicationProxy.StartCoroutine(WaitOneFrame());
		}
		
		public IEnumerator WaitOneFrame()
		{
			// Yielding 0 resumes on the next frame, so both notifications below go out after the
			// current frame's work is done.
			yield return 0;
			
			SendNotification( "ShowActivityIndicator", "LASC" );
			SendNotification( "ReviewTool.RequestLoadData");
		}
		#endregion
	}
}
