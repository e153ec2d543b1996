using UnityEngine;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// The background behind the tool's screens; it has no behaviour of its own.
	/// </summary>
	public class UIBackgroundComponent : MonoBehaviour
	{
	}
}
