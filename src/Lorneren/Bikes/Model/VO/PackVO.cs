using Lorneren.Assets.Source.LornerenBikes.Model.Enums;

namespace Lorneren.Bikes.Model.VO
{
	/// <summary>
	/// Tiny delta of AccessoryVO but adds group tracking and sets constructor to unique types
	/// </summary>
	public class PackVO : AccessoryVO
	{
		/// <summary>
		/// Every instance is tagged as PACK, so type checks can tell packs apart from plain
		/// accessories.
		/// </summary>
		public PackVO()
		{
			Type = BikeItemType.PACK;
		}

		public string Group { get; set; }
	}
}
