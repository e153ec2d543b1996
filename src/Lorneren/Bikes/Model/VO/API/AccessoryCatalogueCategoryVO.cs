/*
 * Holds one accessory catalogue category: icon fields, featured and full names, a featured flag
 * and its part numbers. PartNumbers starts as an empty list rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Accessory Category Class
	public class AccessoryCatalogueCategoryVO
	{
		public string IconType { get; set; }
		public string IconName { get; set; }
		public string FeaturedName { get; set; }
		public string FullName { get; set; }
		public bool IsFeatured { get; set; }
		public List<string> PartNumbers { get; set; }

		public AccessoryCatalogueCategoryVO()
		{
			PartNumbers = new List<string>();
		}
	}
	#endregion
}
