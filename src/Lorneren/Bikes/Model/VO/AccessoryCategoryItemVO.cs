/*
 * Pairs an accessory category id with its display name; both are set by the constructor.
 */
namespace Lorneren.Bikes.Model.VO
{
	public class AccessoryCategoryItemVO
	{

		public AccessoryCategoryItemVO(string aID, string aName)
		{
			CatergoryID = aID;
			CategoryName = aName;
		}

		public string CatergoryID { get; set; }
		public string CategoryName { get; set; }
	}
}
