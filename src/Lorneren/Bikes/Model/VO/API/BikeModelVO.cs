/*
 * Holds one bike model with its logo, background, variants, accessory categories and selling
 * points. All three lists start empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	public class BikeModelVO
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Logo { get; set; }
		public string Background { get; set; }
		public List<BikeVariantVO> Variants { get; set; }
		public List<AccessoryCategoryVO> AccessoryCategories { get; set; }
		public List<BikeUspVO> Usps { get; set; }

		public BikeModelVO()
		{
			Variants = new List<BikeVariantVO>();
			AccessoryCategories = new List<AccessoryCategoryVO>();
			Usps = new List<BikeUspVO>();
		}
	}
}
