/*
 * Holds one specification row: an id, a label and a value, all as text.
 */
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region specValues Class
	public class BikeVariantSpecsValueVO
	{
		public string Id { get; set; }
		public string Label { get; set; }
		public string Value { get; set; }
	}
	#endregion
}
