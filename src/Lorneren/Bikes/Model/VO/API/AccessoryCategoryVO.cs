/*
 * Holds one accessory category with icon fields, featured and full names, a featured flag and its
 * full AccessoryDataVO entries. Accessories starts as an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Main Category class
	public class AccessoryCategoryVO
	{
		public string IconType { get; set; }
		public string IconName { get; set; }
		public string FeaturedName { get; set; }
		public string FullName { get; set; }
		public bool IsFeatured { get; set; }
		public List<AccessoryDataVO> Accessories { get; set; }

		public AccessoryCategoryVO()
		{
			Accessories = new List<AccessoryDataVO>();
		}
	}
	#endregion
}
