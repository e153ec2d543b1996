/*
 * Maps a group name to a ConfigurationGroup: exactly "Packs" gives Pack, and anything else, null
 * included, gives Other.
 */
using Lorneren.Bikes.Model.Enums;
using UnityEngine;

namespace Lorneren.Bikes.Model
{
	public class EnumUtilities
	{
		public static ConfigurationGroup GroupToConfiguration(string name)
		{
			if (name == "Packs") return ConfigurationGroup.Pack;

			return ConfigurationGroup.Other;
		}
	}
}
