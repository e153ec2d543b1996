/*
 * Holds one catalogue accessory: part number, names, description, thumbnail URL with a
 * no-thumbnail flag, price, installation price and the bike ids it fits. BikeIds starts empty
 * rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Accessory Catalogue Class
	public class AccessoryCatalogueDataVO
	{
		public string PartNumber { get; set; }
		public string Name { get; set; }
		public string GlobalName { get; set; }
		public string Description { get; set; }
		public string ThumbnailUrl { get; set; }
		public bool NoThumb { get; set; }
		public float Price { get; set; }
		public float InstallationPrice { get; set; }
		public List<string> BikeIds { get; set; }

		public AccessoryCatalogueDataVO()
		{
			BikeIds = new List<string>();
		}
	}
	#endregion
}
