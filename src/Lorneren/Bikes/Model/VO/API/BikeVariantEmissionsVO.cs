/*
 * Holds emissions details for a variant: an image, content text and a link.
 */
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Emissions Class
	public class BikeVariantEmissionsVO
	{
		public string Image { get; set; }
		public string Content { get; set; }
		public string Link { get; set; }
	}
	#endregion
}
