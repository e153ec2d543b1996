using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.View.Mediators;
using Lorneren.ReviewTool.Model.Enums;
using Alsanex.UnityLib.Utilities.Logging;

namespace Lorneren.ReviewTool.Controller.Commands
{
	/// <summary>
	/// Runs once the data has been loaded and starts the login check
	/// </summary>
	public class DataLoadedCommand : SimpleCommand
	{
		#region Properties
		
		private AssetBundlesProxy theAssetBundlesProxy
		{
			get { return (AssetBundlesProxy)Facade.RetrieveProxy( "LoadAssetBundlesProxy" ); }
		}

		private ApplicationProxy theApplicationProxy
		{
			get { return (ApplicationProxy)Facade.RetrieveProxy( "ApplicationProxy" ); }
		}
		
		private TexturesProxy theTexturesProxy
		{
			get { return (TexturesProxy)Facade.RetrieveProxy( "TexturesProxy" ); }
		}
		
		#endregion
		
		#region Public Methods
		
		public override void Execute( INotification notification )
		{
			base.Execute( notification );
			// Always reports 0; PopulateData is empty, so loading finishes immediately.
			UpdatePercentage();
			
			HandleDataLoaded();
		}
		protected void UpdatePercentage()
		{
			float percentLoaded = 0;

			SendNotification ("DataLoadedProgress", percentLoaded);
		}
		
		/// <summary>
		/// Go through and add necessary data to proxys
		/// </summary>
		protected void HandleDataLoaded()
		{
			PopulateData ();
			OnAllDataLoaded ();
		}

		/// <summary>
		/// Called once all data is done being added to proxies
		/// </summary>
		private void OnAllDataLoaded ()
		{
			UpdatePercentage();

			SendNotification ("ReviewTool.DataLoaded");
			// The "LASC" body matches the show call in ApplicationStartedCommand.
			SendNotification("HideActivityIndicator", "LASC");
			
			// Sent last so the login check starts only after data is marked loaded and the
			// indicator hidden.
			SendNotification ("ReviewTool.CheckLoginStatus");
		}

		private void PopulateData ()
		{
		}
		#endregion
	}
}
