/*
 * Fetches the media channel JSON and parses it into categories, each holding YouTube playlists of
 * video items. The categories are then served to callers. LoadData clears the category list before
 * the request, so readers see an empty list until the response has been parsed. A failed request
 * raises a network error panel whose response quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Core.Model.Enums;
using Lorneren.Core.Model.VO;
using Lorneren.Core.Configuration;
using UnityEngine;
using RSG;

namespace Lorneren.Bikes.Model.Proxies
{
	public class MediaProxy : BaseProxy
	{
		public new const string NAME = "MediaProxy";

		public bool Loaded { get; internal set; }

		private List<MediaCategoryVO> _MediaData = new List<MediaCategoryVO>();

		public MediaProxy() : base(NAME)
		{

		}

		public void LoadData()
		{
			// Clearing before the request means repeated loads do not append duplicate categories.
			_MediaData = new List<MediaCategoryVO>();


			string path = Config.GetEndPoint(ApiEndpoint.Media);

			TheJSONProxy.GetJSON( path, true, "media" )
				.Then(
					( data ) =>
					{
						// Loaded is set once a response arrives, before parsing begins.
						Loaded = true;

						// A response without "channel" gives null, which ParseData skips, leaving an
						// empty category list.
						ArrayList list = ( ArrayList ) data[ "channel" ];

						ParseData( list );

						SendNotification( "MediaDataLoaded" );
					}
				)
				.Catch( e =>
				{
					Debug.LogError( e );
					SendNotification( "RequestNotificationPanel", new NotificationRequestVO()
					{
						NotificationType = NotificationType.NetworkError,
						ResponseHandler = ( yesNo ) =>
						{
							Application.Quit();
						}
					} );
				});
		}

		public List<MediaCategoryVO> GetMediaCategories()
		{
			return _MediaData;
		}

		/// <summary>
		/// Returns the first category whose Id matches, or null. Because parsing assigns the title
		/// to Id as well, the value matched here is the category title.
		/// </summary>
		public List<YoutubePlaylistVO> GetPlaylistOfCategoryId( string aId )
		{
			foreach ( MediaCategoryVO mediaCategory in GetMediaCategories() )
			{
				if ( mediaCategory.Id == aId )
				{
					return mediaCategory.PlayLists;
				}
			}

			return null;
		}

		private void ParseData( ArrayList theData )
		{
			if ( theData != null )
			{
				foreach ( Hashtable item in theData )
				{
					MediaCategoryVO categoryVO = new MediaCategoryVO();

					categoryVO.Id = ( string ) item[ "id" ];
					categoryVO.Key = ( string ) item[ "key" ];
					// The chained assignment sets both Title and Id to the "title" value,
					// replacing the "id" value read two lines above.
					categoryVO.Title = categoryVO.Id = ( string ) item[ "title" ];
					categoryVO.ThumbnailUrl = ( string ) item[ "thumbnail" ];

					categoryVO.PlayLists = new List<YoutubePlaylistVO>();

					// Playlists arrive as a table keyed by playlist ID. Hashtable enumeration
					// order is unspecified, so playlist order is not guaranteed to follow the
					// source.
					if ( item.ContainsKey( "playlists" ) )
					{
						foreach ( DictionaryEntry playlist in ( Hashtable ) item[ "playlists" ] )
						{
							Hashtable playlistData = ( playlist.Value as Hashtable );

							YoutubePlaylistVO youtubePlaylistVO = new YoutubePlaylistVO();

							youtubePlaylistVO.Id = ( string ) playlist.Key;
							youtubePlaylistVO.Title = ( string ) playlistData[ "title" ];

							youtubePlaylistVO.Items = new List<YoutubeItemVO>();

							// A playlist without "items" keeps an empty item list rather than
							// null.
							if ( playlistData.ContainsKey( "items" ) )
							{
								foreach ( Hashtable itemData in ( ArrayList ) playlistData[ "items" ] )
								{
									YoutubeItemVO youtubeItemVO = new YoutubeItemVO();

									youtubeItemVO.Title = ( string ) itemData[ "title" ];
									youtubeItemVO.Description = ( string ) itemData[ "description" ];
									youtubeItemVO.ThumbnailUrl = ( string ) itemData[ "thumbnail" ];
									youtubeItemVO.PublishedAt = ( string ) itemData[ "videoPublishedAt" ];
									youtubeItemVO.VideoId = ( string ) itemData[ "videoId" ];
									youtubeItemVO.VideoUrl = ( string ) itemData[ "videoUrl" ];
									youtubeItemVO.VideoDuration = ( string ) itemData[ "duration" ];

									youtubePlaylistVO.Items.Add( youtubeItemVO );
								}
							}

							categoryVO.PlayLists.Add( youtubePlaylistVO );
						}
					}

					_MediaData.Add( categoryVO );
				}
			}
		}

		public string GetRangeName( MediaCategoryVO aVO )
		{
            // A null key becomes "", so the lookup key is then just "APP_RANGE_". For example, key
            // "ROAD" looks up "APP_RANGE_ROAD" and falls back to the category title.
            string key = string.IsNullOrEmpty(aVO.Key) ? "" : aVO.Key;
			return LanguageUtilities.GetText( "APP_RANGE_" + key, aVO.Title );
		}
	}
}
