using UnityEngine;

namespace Lorneren.Bikes.Model
{
	public class DeviceUtilities
	{
		public static bool HasScreenNotch()
		{
#if UNITY_EDITOR || UNITY_IOS
			return false;
#else
			return false;
#endif
		}
	}
}
