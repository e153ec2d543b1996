/*
 * Holds a media item's title, description and thumbnail URL.
 */
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Media Item Class
	public class MediaItemVO
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string ThumbnailUrl { get; set; }
	}
	#endregion
}
