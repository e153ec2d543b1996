/*
 * Holds a bike range with names, description and carousel image. Its bikes are a plain string
 * list, which starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Main Category
	public class BikeRangeVO
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string AppName { get; set; }
		public string AppCarouselImageUrl { get; set; }
		public List<string> Bikes { get; set; }

		public BikeRangeVO()
		{
			Bikes = new List<string>();
		}
	}
	#endregion
}
