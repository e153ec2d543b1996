/*
 * Extends BikeItemVO with the configuration group and category an accessory belongs to, and adds
 * exact-match checks for filtering by either. IsKitItem tests Type against KITITEM. The class also
 * carries lists of required and bundled accessories and a model string.
 */
using Lorneren.Bikes.Model.Enums;
using System.Collections.Generic;

namespace Lorneren.Bikes.Model.VO
{
	public class AccessoryVO : BikeItemVO
	{
		public ConfigurationGroup ConfigurationGroup { get; set; }

		public string CatergoryID { get; set; }
		public string CategoryName { get; set; }

		public bool IsKitItem { get { return Type == Assets.Source.LornerenBikes.Model.Enums.BikeItemType.KITITEM; } }

		public bool IsCategoryGood(string aID) {  return CatergoryID == aID; }
		public bool IsGroupGood(ConfigurationGroup aGroup) {  return ConfigurationGroup == aGroup; }

		public bool HideFromAccessoryList = false;
		public List<string> RequiredAccessories = new List<string>(); // APP :: HIDE THESE ACCESSORIES
		public List<string> BundledAccessories = new List<string>(); // APP :: DONT ALLOW CHANGING :: Actually included anyhow

		public string Model;
	}
}
