/*
 * Holds a variant's id, name and year, with the year kept as text.
 */
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Secondard Category
	public class BikeCategoryVariantVO
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Year { get; set; }
	}
	#endregion
}
