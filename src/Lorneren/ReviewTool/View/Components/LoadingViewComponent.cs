using UnityEngine;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// The screen shown while the tool starts.
	/// </summary>
	public class LoadingViewComponent : MonoBehaviour, IViewComponent
	{
		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
