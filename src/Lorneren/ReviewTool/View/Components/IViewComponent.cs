/*
 * Minimal view contract: implementers provide Show and Hide, taking no arguments and returning
 * nothing.
 */
#pragma warning disable 0649

namespace Lorneren.ReviewTool.View.Components
{
	public interface IViewComponent
	{
		void Show();
		void Hide();
	}
}
