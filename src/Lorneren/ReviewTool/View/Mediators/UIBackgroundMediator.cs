using Lorneren.ReviewTool.View.Components;
using PureMVC.Patterns;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Holds the UI background; it stays as the scene shows it in every state.
	/// </summary>
	public class UIBackgroundMediator : Mediator
	{
		public new const string NAME = "UIBackgroundMediator";

		public UIBackgroundMediator(UIBackgroundComponent aView) : base(NAME, aView)
		{
		}
	}
}
