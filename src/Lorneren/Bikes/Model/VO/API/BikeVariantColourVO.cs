/*
 * Holds one colour option for a variant: id, name, swatch, thumbnail, simple image, app colour
 * code and price.
 */
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region ColourTab Class
	public class BikeVariantColourVO
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Swatch { get; set; } // LOCAL ONLY
		public string BikeThumb { get; set; } // LOCAL ONLY
		public string SimpleImage { get; set; }
		public string AppColourCode { get; set; }
		public float Price { get; set; }
	}

	#endregion
}
