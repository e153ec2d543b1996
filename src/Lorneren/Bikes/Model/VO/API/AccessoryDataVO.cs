/*
 * Holds one accessory as the API describes it: identifiers, names, description, thumbnail URL,
 * prices and flags for featured, most popular and hidden from the accessory list. A set of string
 * lists names the default parts to hide, the image angles, and the accessories, variants and
 * colours it requires, bundles, excludes or fits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Accessory Class
	public class AccessoryDataVO
	{

		public string PartNumber { get; set; }
		public string AssetId { get; set; }
		public string Name { get; set; }
		public string GlobalName { get; set; }
		public string Description { get; set; }
		public string ThumbnailUrl { get; set; }
		public float Price { get; set; }
		public float InstallationPrice { get; set; }
		public bool IsFeatured { get; set; }
		public bool MostPopular { get; set; }
		public bool HideFromAccessoryList { get; set; }
		public List<string> DefaultPartsToHide { get; set; }
		public List<string> AppDefaultPartsToHide { get; set; }
		public List<string> ImageAngles { get; set; }
		public List<string> IncompatibleAccessories { get; set; }
		public List<string> RequiredAccessories { get; set; }
		public List<string> BundledAccessories { get; set; }
		public List<string> IncompatibleVariants { get; set; }
		public List<string> CompatibleColours { get; set; }

		/// <summary>
		/// Every list starts empty, so code reading a fresh instance can iterate all of them
		/// without null checks. The string fields stay null until they are set.
		/// </summary>
		public AccessoryDataVO()
		{
			DefaultPartsToHide = new List<string>();
			AppDefaultPartsToHide = new List<string>();
			ImageAngles = new List<string>();
			IncompatibleAccessories = new List<string>();
			RequiredAccessories = new List<string>();
			BundledAccessories = new List<string>();
			IncompatibleVariants = new List<string>();
			CompatibleColours = new List<string>();
		}
	}
	#endregion
}
