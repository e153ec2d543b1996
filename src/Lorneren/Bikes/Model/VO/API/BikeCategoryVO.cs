/*
 * Holds a top-level bike category: id, names, description, app carousel and icon images, and the
 * models it contains. Bikes starts as an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region MainBikeCategory
	public class BikeCategoryVO
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string AppName { get; set; }
		public string AppCarouselImageUrl { get; set; }
		public string AppIconImageUrl { get; set; }
		public List<BikeCategoryModelVO> Bikes { get; set; }

		public BikeCategoryVO()
		{
			Bikes = new List<BikeCategoryModelVO>();
		}
	}
	#endregion
}
