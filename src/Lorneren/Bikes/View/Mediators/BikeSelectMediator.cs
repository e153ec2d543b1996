/*
 * Mediates a bike selection menu. When a range and category are selected, it builds one item per
 * bike from product data, loads each thumbnail, and shows the menu once every load has settled.
 * Choosing an item either plays its video, asks to delete its downloaded bundle, selects the
 * downloaded model, or starts a download that reports progress to the view. _selectedBikeId is
 * cleared on each show and set on model selection. When the menu finishes hiding, a null value
 * announces that the category was closed. Bundle, orientation and video player notifications keep
 * the items and the menu's visibility in step.
 */
using System.Collections.Generic;

using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Mediators;
using Lorneren.Core.Model.Enums;
using Lorneren.Core.Model.VO;

using Alsanex.UnityLib.UI;

using PureMVC.Interfaces;

using RSG;

using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class BikeSelectMediator : BaseMediator
	{
		public new const string NAME = "BikeSelectMediator";

		/// <summary>
		/// Null after each ShowView and set only by HandleModelSelection. HandleHidden reads it to
		/// decide whether to send RangeCategoryClosed.
		/// </summary>
		private string					_selectedBikeId;

		// -----------------------------------------

		public BikeSelectView			Menu				{ get { return ViewComponent as BikeSelectView; } }

		// -----------------------------------------


		public BikeSelectMediator (BikeSelectView aMenu)
			: base (NAME, aMenu)
		{}

		// -----------------------------------------

		/// <summary>
		/// Register view delegates
		/// </summary>
		public override void OnRegister ()
		{
			// When the view component is not a BikeSelectView, no handlers are hooked, so later
			// view events never reach this mediator.
			if (Menu == null)
			{
				Debug.LogWarning ("No menu assigned.");
				return;
			}

			// OnClick is assigned with =, replacing any earlier handler, while the other three are
			// added as event subscribers.
			Menu.OnClick					= HandleButtonClick;
			Menu.Hidden						+= HandleHidden;
			Menu.OnBusy						+= HandleBusyState;
			Menu.OnBikeSelect				+= HandleBikeSelect;

			Menu.Hide (0.0f, 0.0f);

			if (Menu.Popup.WatchVideoText != null)
			{
				// Each popup label is registered for localized text only if the view provides it.
				SendNotification ("RegisterText", new TextVO ("APP_MODEL_SELECTION_VIDEO_BUTTON", Menu.Popup.WatchVideoText, false));
			}

			if (Menu.Popup.DownloadBikeText != null)
			{
				SendNotification ("RegisterText", new TextVO ("APP_MODEL_SELECTION_CONFIGURE_BUTTON", Menu.Popup.DownloadBikeText, false));
			}

			if (Menu.Popup.RemoveBikeText != null)
			{
				SendNotification ("RegisterText", new TextVO ("APP_MODEL_SELECTION_REMOVE_BUTTON", Menu.Popup.RemoveBikeText, false));
			}
		}

		public override IEnumerable<string> ListNotificationInterests 
		{
			get 
			{
				return new List <string> 
				{
					"ApplicationStateChanged", "RangeCategorySelected", "AssetBundleDeleted", "AssetBundleDownloaded", "ScreenOrientationChanged", "VideoPlayerClosed", "VideoPlayerOpened"
				};
			}
		}

		public override void HandleNotification (INotification aNotification)
		{
			string theName = aNotification.Name;

			switch (theName)
			{
				case "ApplicationStateChanged":		HandleApplicationState((ApplicationState) aNotification.Body);	break;
				// The bool body becomes aAnimate, so the sender decides whether the menu animates
				// in or appears instantly.
				case "RangeCategorySelected":		HandleRangeCategorySelected((bool) aNotification.Body);			break;
				case "AssetBundleDeleted":
				// Both bundle changes refresh the items' download flags and close the popup.
				case "AssetBundleDownloaded":		UpdateModelStatus();											break;
				case "ScreenOrientationChanged":	if (Menu.Visible) { Menu.UpdateSize();	}						break;
				// Toggles the menu's GameObject while the video player is open, but only when the
				// menu is visible.
				case "VideoPlayerClosed":			SetViewState(true);												break;
				case "VideoPlayerOpened":			SetViewState(false);											break;
			}
		}

		/// <summary>
		/// The promise resolves even when the texture fails to load, leaving Icon unset. As a
		/// result, Promise.All in HandleRangeCategorySelected waits for every item, and one missing
		/// thumbnail cannot stop the menu from showing.
		/// </summary>
		private IPromise	LoadImage						(BikeSelectView.BikeSelectItem aItem)
		{
			return new Promise((resolve, reject) =>
			{
				// Load category image.
				TheTexturesProxy.GetTexture(aItem.ImageUrl, TextureType.Thumbnail, false, (float progress) => {}).Then(texture =>
				{
					// The sprite covers the whole texture with a centred pivot.
					aItem.Icon	= Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));											
					resolve ();	
				}).Catch(e => {
					Debug.LogWarning ("No media loaded for :" + aItem.ImageUrl);
					resolve ();
				});
			});
		}

		protected void	SetViewState	(bool aEnabled)
		{
			// Unity's bool conversion on Menu is false for a destroyed component as well as for
			// null.
			if (Menu && Menu.Visible)
			{
				Menu.gameObject.SetActive(aEnabled);
			}
		}

		protected void	UpdateModelStatus	()
		{
			// Runs only while the menu is active. Items are matched to bike models by item ID
			// equal to model Name, and items with no match keep their previous flag.
			if (Menu != null && Menu.isActiveAndEnabled)
			{
				foreach (BikeSelectView.BikeSelectItem theItem in Menu.MenuItems)
				{
					Configuration.BikeConfiguration.Model theBike	= TheBikeProxy.Models.Find(m => m.Name == theItem.ID);

					if (theBike != null)
					{
						theItem.IsDownloaded	= theBike.AssetBundleLoaded;
					}
				}

				Menu.HidePopup ();
			}
		}

		/// <summary>
		/// Does nothing when no range is set. The category may be missing, in which case the
		/// subtitle is empty.
		/// </summary>
		protected void	HandleRangeCategorySelected	(bool aAnimate = true)
		{
			// All good?
			if (TheConfigureProxy.CurrentRangeID != null)
			{
				// Get range and category.
				string theRangeID				= TheConfigureProxy.CurrentRangeID;
				string theCategoryID			= TheConfigureProxy.CurrentCategoryID;

				BikeRangeVO theRange			= TheProductDataProxy.GetRangeByID (theRangeID);
				BikeCategoryVO theCategory		= TheProductDataProxy.GetCategoryByID (theCategoryID);

				List<BikeCategoryModelVO> theBikes	= TheProductDataProxy.GetBikesByRangeAndCategory (theRangeID, theCategoryID);

				Menu.SetTitles (theRange.Name, theCategory != null ? theCategory.Name : "");

				// Add bikes.
				Menu.MenuItems					= new List<BikeSelectView.BikeSelectItem> ();

				foreach (BikeCategoryModelVO theBike in theBikes)
				{
					BikeSelectView.BikeSelectItem theItem 	= new BikeSelectView.BikeSelectItem ();

					string theVariantNames			= "";
					// The limit is checked before appending and ignores the " / " separator. For
					// example, with 44 characters so far, a 5-character name gives 49 < 50 and is
					// appended, making 52 characters. A 6-character name gives 50 and is skipped.
					int theTextLimit				= 50;

					int	theValidVariants			= 0;
					int	theTotalVariants			= 0;

					// Create array of variant ids for valid variant check.
					List<string> theVariantIDs		= new List<string> (); 

					foreach (BikeCategoryVariantVO theVariant in theBike.Variants)
					{
						theVariantIDs.Add (theVariant.Id);
					}

					// Add variant names (mark as valid if asset bundle exists).
					List<string> theValidVariantIDs		= TheAssetMappingProxy.GetValidVariants(theVariantIDs);

					// A name that is too long is skipped, but a later, shorter name can still fit.
					foreach (BikeCategoryVariantVO theVariant in theBike.Variants)
					{
						if (theValidVariantIDs.Contains(theVariant.Id))
						{
							if (theVariantNames.Length + theVariant.Name.Length < theTextLimit)
							{
								theVariantNames		+= (theVariantNames != "" ? " / " : "") + theVariant.Name;
								theValidVariants++;
							}

							// Counts every valid variant, shown or not, so the difference from
							// theValidVariants is the number left out.
							theTotalVariants++;
						}
					}

					// More variants available?
					if (theValidVariants > 0 && theValidVariants < theTotalVariants)
					{
						// For example, 3 valid variants of which 2 fit give "A / B / ...". If none
						// fit, the sublabel stays empty with no ellipsis.
						theVariantNames		+= " / ...";
					}

					// Create item.
					theItem.ID				= theBike.Id;
					theItem.Label			= theBike.Name;
					theItem.Sublabel		= theVariantNames;
					theItem.ImageUrl		= theBike.AppThumbnailImageUrl;
					theItem.VideoUrl		= theBike.AppVideoUrl;
					theItem.IsNew			= theBike.AppIsNew;
					theItem.HasVideo		= !string.IsNullOrEmpty(theBike.AppVideoUrl);

					// Find matching asset bundle.
					Configuration.BikeConfiguration.Model theModel	= TheBikeProxy.Models.Find(m => m.Name == theBike.Id);

					// Bikes with no matching model keep the default IsDownloaded and DownloadSize.
					if (theModel != null)
					{
						theItem.IsDownloaded	= theModel.AssetBundleLoaded;
						theItem.DownloadSize	= theModel.SizeStr;
					}

					Menu.MenuItems.Add (theItem);
				}
					
				// Show loading indicator if we have to many images to laod.
				if (Menu.MenuItems.Count > 0)
				{
					// Interaction is blocked and the indicator is shown under NAME. ShowView hides
					// the indicator with the same key, and HandleHidden unblocks interaction.
					HandleBusyState (true);
					SendNotification ("ShowActivityIndicator", NAME);
				}

				// Add promises to list.
				List<IPromise> promises			= new List<IPromise> ();

				// All thumbnail loads start at once, before any is awaited.
				Menu.MenuItems.ForEach (item =>
				{
					promises.Add (LoadImage (item));
				});

				// Wait for images to load.
				Promise.All (promises).Then (() =>
				{
					// Both the success and failure paths show the menu, so the indicator is always
					// taken away.
					ShowView (aAnimate);
				}).Catch(e => {
					Debug.LogWarning (e.Message);
					ShowView (aAnimate);
				});
			}
		}

		/// <summary>
		/// Also hooked to the view's OnBusy event, so the view can block and unblock interaction
		/// itself.
		/// </summary>
		protected void	HandleBusyState				(bool aBusy)
		{
			SendNotification ("BlockViewFromInteraction", aBusy);
		}

		protected void	HandleBikeSelect 			(string aBikeId, BikeSelectView.BikeOption aOption)
		{
			// Acts on the view's current selection rather than looking up aBikeId, and returns
			// when nothing is selected.
			BikeSelectView.BikeSelectItem theSelectedItem	= Menu.GetSelectedItem();

			if (theSelectedItem == null)
			{
				return;
			}

			switch (aOption)
			{
				case BikeSelectView.BikeOption.VIDEO:
					if (theSelectedItem.HasVideo)
					{
						SendNotification ("OpenVideoPlayer", theSelectedItem.VideoUrl);
					}	
					break;

				case BikeSelectView.BikeOption.REMOVE:					
					if (theSelectedItem.IsDownloaded)
					{
						HandleModelDeselection (aBikeId);
					}					
					break;

				// Any option other than VIDEO or REMOVE selects a downloaded bike, or starts
				// downloading one that is not downloaded.
				default :
					if (theSelectedItem.IsDownloaded)
					{
						HandleModelSelection (aBikeId);
					}
					else
					{
						LoadModel (aBikeId);
					}
					break;
			}
		}

		/// <summary>
		/// Sends SelectModel only when the bundle or prefab is loaded. Setting _selectedBikeId
		/// makes the later hide skip RangeCategoryClosed.
		/// </summary>
		private void		HandleModelSelection		(string aBikeID)
		{
			Configuration.BikeConfiguration.Model theSelectedModel	= TheBikeProxy.Models.Find(m => m.Name == aBikeID);

			if (theSelectedModel.AssetBundleLoaded || theSelectedModel.PrefabLoaded)
			{
				// Set selected bike id.
				_selectedBikeId	= aBikeID;

				// Load model.
				SendNotification ("SelectModel", theSelectedModel);
			}
		}

		private void		HandleModelDeselection		(string aBikeID)
		{
			Configuration.BikeConfiguration.Model theModel	= TheBikeProxy.Models.Find(m => m.Name == aBikeID);

			// Asks for confirmation only when a bundle is loaded. On yes, the AssetBundleDeleted
			// message also reaches this mediator and refreshes the items.
			if (theModel.AssetBundleLoaded)
			{
				ShowDeleteBikeNotification (delegate(bool yesNo) 
				{
					if (yesNo)
					{
						SendNotification ("RemoveModel", theModel.AssetBundleName);
						SendNotification ("AssetBundleDeleted", theModel.AssetBundleName);

						AnalyticsProxy.TrackEvent ("Configurator", "DeleteBike", AnalyticsProxy.GetVariantName(aBikeID));
					}
				});
			}
		}

		/// <summary>
		/// The handler is stored on the request and called with the user's yes/no answer.
		/// </summary>
		private void 		ShowDeleteBikeNotification				(NotificationResponseHandler aResponseHandler)
		{
			NotificationRequestVO theRequest	= new NotificationRequestVO();

			theRequest.NotificationType			= NotificationType.RemoveBike;
			theRequest.ResponseHandler			= aResponseHandler;

			// Send notification.
			SendNotification("RequestNotificationPanel", theRequest);
		}

		/// <summary>
		/// Unknown IDs do nothing. The download indicator is shown before the state check, so it
		/// also appears for a model that is, for example, already Downloading.
		/// </summary>
		private void		LoadModel					(string aBikeID)
		{
			Configuration.BikeConfiguration.Model theModel	= TheBikeProxy.Models.Find(m => m.Name == aBikeID);

			if (theModel == null)
			{
				return;
			}

			Menu.ShowDownloadIndicator (aBikeID);

			// Downloads only from NotLoaded or CanUpdate. The state switches to Downloading at
			// once, so a repeated click does not start a second download.
			if (theModel.State == ModelState.NotLoaded || theModel.State == ModelState.CanUpdate)
			{
				AnalyticsProxy.TrackEvent ("Configurator", "DownloadBike", AnalyticsProxy.GetVariantName(theModel.Name));

				theModel.State			= ModelState.Downloading;

				float theProgress		= 0.0f;
				// Both values are captured by the callbacks below. Progress is needed to judge
				// completion, and the start time to measure duration.
				System.DateTime theStartTime	= System.DateTime.Now;

				TheAssetBundlesProxy.GetAsset (
					theModel.AssetBundleName, 

					delegate
					{	
						// The completion callback treats the download as successful only if the
						// last reported progress reached 1. Otherwise it announces the bundle as
						// deleted, which resets the items, and shows a network error panel whose
						// answer is ignored.
						Caching.ClearCache();

						if (theProgress >= 1)
						{
							// The elapsed time in seconds is tracked as the download duration.
							System.TimeSpan span	= System.DateTime.Now - theStartTime;

							AnalyticsProxy.TrackEvent ("AppStats", "BikeDownloadTime", span.TotalSeconds);
							SendNotification ("AssetBundleDownloaded", theModel.AssetBundleName);

							// Update button.
							Menu.UpdateDownloadState (1.0f, theModel.State);
						}
						else
						{
							SendNotification ("AssetBundleDeleted", theModel.AssetBundleName);
							SendNotification("RequestNotificationPanel", new NotificationRequestVO() { NotificationType = NotificationType.NetworkError, ResponseHandler = delegate(bool yesNo) {} });
						}
					},

					delegate(System.Exception exception) 
					{ 
						// Resets state so the model can be downloaded again, and takes the
						// indicator away; no message is sent on this path.
						theModel.State	= ModelState.NotLoaded;
						Menu.UpdateDownloadState (theProgress, theModel.State);
					},

					delegate(float progress) 
					{ 
						// Stores the latest progress so the completion callback can tell a
						// finished download from an interrupted one.
						theProgress		= progress;
						Menu.UpdateDownloadState (progress, theModel.State);
					}
				);
			}
		}

		/// <summary>
		/// Fills the view from MenuItems, then shows it over 0.3 s when animated or instantly
		/// otherwise.
		/// </summary>
		protected void	ShowView				(bool aAnimate)
		{
			SendNotification ("HideActivityIndicator", NAME);

			Menu.Populate ();

			// No model selected.
			_selectedBikeId	= null;

			if (aAnimate)
			{
				Menu.Show (0.3f, 0.0f);
			}
			else
			{
				Menu.Show (0.0f, 0.0f);
			}
		}

		/// <summary>
		/// Only hides. Entering RangeSelect does not show the menu, because showing happens through
		/// RangeCategorySelected.
		/// </summary>
		protected void	HandleApplicationState	 		(ApplicationState aState, bool aAnimate = true)
		{
			// Hide menu.
			if (aState != ApplicationState.RangeSelect)
			{
				if (aAnimate)
				{
					Menu.Hide (0.3f, 0.0f);
				}
				else
				{
					Menu.Hide (0.0f, 0.0f);
				}
			}
		}

		/// <summary>
		/// Runs when the view finishes hiding: it disposes the menu and unblocks interaction. When
		/// no model was chosen, RangeCategoryClosed tells others the user backed out.
		/// </summary>
		private void 	HandleHidden							(object aSender, System.EventArgs aEventArgs)
		{
			if (Menu == null)
			{
				return;
			}

			// Dispose menu.
			Menu.Dispose ();

			// LInk / Unblock view.
			HandleBusyState (false);

			// Category closed.
			if (_selectedBikeId == null)
			{
				SendNotification ("RangeCategoryClosed");
			}
		}

		private void	HandleButtonClick						(string aName)
		{
			switch (aName)
			{
				// The rest of closing, including unblocking and RangeCategoryClosed, follows from
				// the Hidden event.
				case "BackToCategoryButton":		Menu.Hide (0.3f, 0.0f);					break;	
			}
		}
	}
}
