/*
 * Holds one media category: id, key, title, thumbnail and its YouTube playlists. PlayLists has no
 * initializer, so it is null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.VO.API
{
	#region Media Category Class
	public class MediaCategoryVO
	{
		public string Id { get; set; }
		public string Key { get; set; }
		public string Title { get; set; }
		public string ThumbnailUrl { get; set; }
		public List<YoutubePlaylistVO> PlayLists { get; set; }
	}
	#endregion
}
