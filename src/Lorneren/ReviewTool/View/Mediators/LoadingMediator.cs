using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.View.Components;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Mediator for the start-up screen: shown from registration while the application has no
	/// state yet, and hidden by the first state change.
	/// </summary>
	public class LoadingMediator : BaseMediator
	{
		public new const string NAME = "LoadingMediator";

		public LoadingMediator(LoadingViewComponent aView) : base(NAME, aView)
		{
		}

		public override void OnRegister()
		{
			ViewState = ApplicationState.None;

			ShowView();
		}
	}
}
