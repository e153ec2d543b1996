/*
 * Holds one bike model within a category: id, name, app image and video URLs, a new-model flag and
 * its variant entries. AppIsNew starts false and Variants starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Main Category
	public class BikeCategoryModelVO
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string AppCarouselImageUrl { get; set; }
		public string AppLogoImageUrl { get; set; }
		public string AppThumbnailImageUrl { get; set; }
		public string AppVideoUrl { get; set; }
		public bool AppIsNew { get; set; }
		public List<BikeCategoryVariantVO> Variants { get; set; }

		public BikeCategoryModelVO()
		{
			AppIsNew = false;
			Variants = new List<BikeCategoryVariantVO>();
		}
	}
	#endregion
}
