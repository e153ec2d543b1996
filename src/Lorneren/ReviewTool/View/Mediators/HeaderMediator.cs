using Lorneren.ReviewTool.View.Components;
using PureMVC.Patterns;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Holds the header view; the header stays as the scene shows it in every state.
	/// </summary>
	public class HeaderMediator : Mediator
	{
		public new const string NAME = "HeaderMediator";

		public HeaderMediator(HeaderViewComponent aView) : base(NAME, aView)
		{
		}
	}
}
