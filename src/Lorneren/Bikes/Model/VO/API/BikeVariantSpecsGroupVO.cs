/*
 * Holds one titled specification group and its rows of id, label and value. The rows list starts
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Specification Tab
	public class BikeVariantSpecsGroupVO
	{
		public string GroupId { get; set; }
		public string GroupTitle { get; set; }
		public List<BikeVariantSpecsValueVO> Table { get; set; }

		public BikeVariantSpecsGroupVO()
		{
			Table = new List<BikeVariantSpecsValueVO>();
		}
	}
	#endregion
}
