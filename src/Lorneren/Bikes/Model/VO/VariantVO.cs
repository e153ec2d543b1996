/*
 * Holds a variant's model, id, price, name fields, year, title and features. Features is null
 * until set.
 */
using System.Collections.Generic;

namespace Lorneren.Bikes.Model.VO
{
	public class VariantVO
	{
		public string Model;
		public string ID { get; set; }
		public float Price { get; set; }

		public List<FeatureVO> Features { get; set; }

		public string Variant { get; set; }
		public string Name { get; set; }
		public string Year { get; set; }
		public string Title { get; set; }
	}
}
