using System;

namespace Lorneren.ReviewTool.Model.VO
{
	/// <summary>
	/// One entry of SettingsVO.publications; no code reads its fields, so it declares none.
	/// </summary>
	[Serializable]
	public class PublicationVO
	{
	}
}
