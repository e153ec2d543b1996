using UnityEngine;
using UnityEngine.UI;
using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components
{
	// Used to display the 'Rotate device' message.
	public class RotateDeviceView : BaseFadeTransitionBehavior
	{
		public Text Title;
		public Image Icon;
	}
}
