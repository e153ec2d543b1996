/*
 * Mediator for the bike videos menu. Entering the BikeVideos application state builds one menu row
 * per media category, loads every thumbnail, and then shows the menu; it can expand a stored range
 * or open a stored video straight away. Row IDs carry a "CAT-" or "VID-" prefix so one click
 * handler can tell category rows from video rows. A category click expands that category's
 * playlist videos, and a video click asks for the player to open. Opening and closing the player
 * hides and restores the menu object while the state is still BikeVideos.
 */
using Lorneren.Bikes.Model.Constants;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class BikeVideosMediator: BaseMediator
	{
		public const string NAME = "BikeVideosMediator";

		/// <summary>
		/// IDs are built as prefix plus raw ID and split again with Substring(prefix.Length):
		/// "VID-" + "abc" gives "VID-abc", and Substring(4) gives back "abc".
		/// </summary>
		private const string VIDEO_PREFIX = @"VID-"; 

		private const string CATEGORY_PREFIX = @"CAT-";

		public BikeVideosView Menu
		{
			get
			{
				// Yields null when the attached component is not a BikeVideosView, which is why
				// OnRegister and HandleHidden check for null.
				return ViewComponent as BikeVideosView;

			}
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>
					{
						ApplicationConstants.EVT_APPLICATION_STATE_CHANGED,
						ApplicationConstants.EVT_VIDEO_PLAYER_CLOSED,
						ApplicationConstants.EVT_VIDEO_PLAYER_OPENED
					};
			}
		}

		public BikeVideosMediator (BikeVideosView aMenu): base (NAME, aMenu)
		{

		}

		/// <summary>
		/// Called when the Mediator is registered.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method is called by the Model when the Mediator is registered
		/// with it.
		/// </para>
		/// </remarks> 
		public override void OnRegister()
		{			
			// Without a view no click or Hidden handlers are attached, so later clicks never reach
			// this mediator.
			if (Menu == null)
			{
				Debug.LogWarning("No menu assigned.");
				return;
			}

			Menu.OnClick = new BaseButtonBehavior.OnButtonClickType(HandleButtonClick);
			Menu.Hidden += HandleHidden;
			// The menu starts hidden with no animation and is only shown once PopulateView has
			// loaded its images.
			Menu.Hide(0, 0);

			if (Menu.HeaderText != null)
			{
				SendNotification(ApplicationConstants.CMD_REGISTER_TEXT, new TextVO(BikeDataConstants.TXT_APP_MENU_VIDEOS, Menu.HeaderText, true));
			}
		}

		/// <summary>
		/// Handles all notifications this Mediator is interested in.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method is called by the Model when a <c>Notification</c> is sent 
        /// whose name appears in the list of interests returned by <c>ListNotificationInterests</c>.
		/// </para>
		/// </remarks>
		/// <param name="aNotification">The <c>Notification</c> to handle.</param>
		public override void HandleNotification(PureMVC.Interfaces.INotification aNotification)
		{
			var aNotificationName = aNotification.Name;	

			switch (aNotificationName)
			{	
				case ApplicationConstants.EVT_APPLICATION_STATE_CHANGED:
					// The body must be an ApplicationState; aAnimate keeps its default of true, so
					// entering BikeVideos always goes through the full PopulateView reload.
					HandleApplicationState((ApplicationState)aNotification.Body);
					break;
                case ApplicationConstants.EVT_VIDEO_PLAYER_CLOSED:
	                // SetViewState only acts while the application state is BikeVideos, so player
	                // events from other screens leave the menu alone.
	                SetViewState(true);
                    break;

                case ApplicationConstants.EVT_VIDEO_PLAYER_OPENED:
	                SetViewState(false);
                    break;
						
				default:
					break;
			}
		}

		/// <summary>
		/// Load a image and put into the menuitem
		/// </summary>
		/// <returns>The image.</returns>
		/// <param name="aItem">A item.</param>
		private IPromise LoadImage(BikeVideosView.BikeVideoItem aItem)
		{
			// The wrapper promise always resolves, even when the texture fails, so one missing
			// thumbnail leaves Icon unset but never blocks Promise.All in PopulateView.
			return new Promise((resolve, reject) => 
			{
				TheTexturesProxy.GetTexture(aItem.ImageUrl, TextureType.Thumbnail, false, progress => 
				{
					
				}).Then(texture => 
				{
					// The sprite covers the whole texture with a centred pivot.
					aItem.Icon = Sprite.Create (texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					resolve();
				}).Catch(e => 
				{
					Debug.LogWarning("No media loaded for :" + aItem.ImageUrl);
					resolve();
				});
			});
		}

		protected void SetViewState(bool aEnabled){
			// The Menu test uses the UnityEngine.Object bool conversion, so it is also false for a
			// destroyed view.
			if (Menu && TheApplicationProxy.State == ApplicationState.BikeVideos) {
				Menu.gameObject.SetActive (aEnabled);
			}
		}

		protected void PopulateView()
		{
			var menuItems = new List<BikeVideosView.BikeVideoItem>();		

			Menu.MenuItems = menuItems;
			Menu.gameObject.SetActive(true);
	
			List<MediaCategoryVO> settedCategories = TheMediaProxy.GetMediaCategories();

			foreach (MediaCategoryVO cat in settedCategories)
			{
				BikeVideosView.BikeVideoItem videoInformationItem = new BikeVideosView.BikeVideoItem();
				// The category prefix routes a click on this row to HandleCategoryClick, and the
				// same ID is later passed to ExpandRange and ShowAndExpand.
				videoInformationItem.ID = CATEGORY_PREFIX + cat.Id;
				videoInformationItem.Label = TheMediaProxy.GetRangeName (cat);
				videoInformationItem.ImageUrl = cat.ThumbnailUrl;

				menuItems.Add (videoInformationItem);
			}

			// The indicator is keyed by this mediator's NAME and is always hidden again in
			// ShowView.
			if (menuItems.Count > 0) { 
				SendNotification (ApplicationConstants.CMD_SHOW_ACTIVITY_INDICATOR, BikeVideosMediator.NAME);
			}

			//First wait for the images to load
			List<IPromise> promises = new List<IPromise> ();
			Menu.MenuItems.ForEach (item => {
				promises.Add (LoadImage (item));
			});

			// Because LoadImage never rejects, this normally runs after every load attempt; the
			// Catch still shows the view so the menu cannot stay hidden.
			Promise.All(promises).Then(delegate {
				ShowView ();

			}).Catch(e => {

				ShowView ();
				Debug.LogWarning (e.Message);
			});
		}

		protected void ShowView()
		{
            SendNotification(ApplicationConstants.CMD_HIDE_ACTIVITY_INDICATOR, BikeVideosMediator.NAME);
			Menu.Populate();

			// Priority order: a stored category ID opens a video directly, then a stored range is
			// expanded, otherwise the plain menu is shown. With CurrentCategoryID "7", "VID-7" is
			// built here and stripped back to "7" before the player is opened.
			if (TheConfigureProxy.CurrentCategoryID != null) {
				HandleVideoItemClick (string.Concat (VIDEO_PREFIX, TheConfigureProxy.CurrentCategoryID), true);
			} else if (TheConfigureProxy.CurrentRangeID != null) {
				Menu.ShowAndExpand (CATEGORY_PREFIX + TheConfigureProxy.CurrentRangeID, 0.3f, 0f);
			} else {
				Menu.Show (0.5f, 0.3f);
			}
		}          

		/// <summary>
		/// Animated entry reloads everything through PopulateView, while the non-animated path only
		/// shows or hides instantly without rebuilding the items.
		/// </summary>
		protected void HandleApplicationState(ApplicationState aState, bool aAnimate = true)
		{
			bool shouldShow = aState == ApplicationState.BikeVideos;

			if (Menu != null)
			{
				if (aAnimate)
				{
					if (shouldShow )
					{
						PopulateView();

					}
					else
					{
						Menu.Hide(0.3f, 0);
					}
				}
				else
				{
					if (shouldShow)
					{
						Menu.Show(0, 0);
					}
					else
					{
						Menu.Hide(0, 0);
					}
				}
			}
		}

		#region event handlers

		/// <summary>
		/// Called when the tabmenu has been hidden
		/// </summary>
		/// <param name="aSender">A sender.</param>
		/// <param name="aEventArgs">A event arguments.</param>
		private void HandleHidden(object aSender, EventArgs aEventArgs)
		{
			if (Menu == null)
			{
				return;
			}

			// The view is disposed every time its hide finishes.
			Menu.Dispose();
		}

		/// <summary>
		/// Handle a button click
		/// </summary>
		/// <param name="aName">A name.</param>
		private void HandleButtonClick(string aName)
		{
			LinksProxy linksProxy = (LinksProxy) Facade.RetrieveProxy(LinksProxy.NAME);

			// The back button records an analytics event, switches to the RangeMenu state and
			// returns before any prefix checks run.
			if (aName == "BackToRangeButton") {
				#region analytics
                AnalyticsProxy.TrackEvent(TrackingConstants.APP_CATEGORY_RANGE, TrackingConstants.ACTION_MENU, AnalyticsProxy.GetVariantName());
                #endregion
				SendNotification (ApplicationConstants.CMD_SET_APPLICATION_STATE, ApplicationState.RangeMenu);
				return;
			} else 
			
			if (aName.IndexOf(CATEGORY_PREFIX) != -1 ) { 
				
				HandleCategoryClick(aName, true);
			}

			if (aName.IndexOf (VIDEO_PREFIX) != -1) {
				HandleVideoItemClick (aName, true);
			}
		}

		private void HandleCategoryClick(string aName, bool aAnimate = true )
		{
			//find selected spec info
			string aRequestedId = aName.Substring(CATEGORY_PREFIX.Length);
			List<BikeVideosExpandView.BikeVideoItem> blocks = new List<BikeVideosExpandView.BikeVideoItem>();

            // A null playlist list means nothing is expanded.
            List<YoutubePlaylistVO> videoCategories = TheMediaProxy.GetPlaylistOfCategoryId(aRequestedId);

            if (videoCategories == null)
                return;

			foreach (YoutubePlaylistVO playlist in videoCategories)
			{
				foreach (YoutubeItemVO bikeVideo in playlist.Items)
				{
					Lorneren.Bikes.View.Components.BikeVideosExpandView.BikeVideoItem item = new Lorneren.Bikes.View.Components.BikeVideosExpandView.BikeVideoItem();
					item.ID = VIDEO_PREFIX + bikeVideo.VideoId;
					item.Label = bikeVideo.Title;
					item.ImageUrl = bikeVideo.ThumbnailUrl;
					item.Duration = bikeVideo.VideoDuration;

					blocks.Add(item);
				}
			}

			// A category whose playlists hold no items does not expand its row.
			if (blocks.Count > 0)
			{
				Menu.ExpandRange(aName, blocks);
			}
		}
			
		private void HandleVideoItemClick(string aName, bool aAnimate = true)
		{
			string aRequestedId = aName.Substring(VIDEO_PREFIX.Length);

			Debug.LogWarning("HandleVideoItemClick: "+aRequestedId);

			// The player receives the bare video ID with the prefix removed.
			SendNotification (ApplicationConstants.CMD_OPEN_VIDEO_PLAYER, aRequestedId);
		}

		#endregion
	}
}
