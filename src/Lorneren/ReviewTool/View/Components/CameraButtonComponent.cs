using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// A camera preset button that marks itself while its preset is the one in use.
	/// </summary>
	public class CameraButtonComponent : Button
	{
		public GameObject activeIndicator;

		public void SetActiveState(bool aActive)
		{
			activeIndicator.SetActive(aActive);
		}
	}
}
