using UnityEngine;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// The header of the tool's screens; it has no behaviour of its own.
	/// </summary>
	public class HeaderViewComponent : MonoBehaviour
	{
	}
}
