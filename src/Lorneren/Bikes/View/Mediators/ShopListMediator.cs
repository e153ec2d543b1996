/*
 * Shows the shopping list for the current bike and turns clicks on its items and buttons into
 * notifications. On entering the ShopList state the bike is cloned into _ShopListBike. Update
 * lists items from that snapshot but judges each item's added state against the live bike, so
 * items removed during the visit stay listed and can be added back. Prices, the bike title and the
 * color row come from the live bike and the pricing proxy.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Controller;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components.ShopList;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using RSG;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class ShopListMediator : BaseMediator
	{
		//--------------------------------------------------------------------------  
		//  
		//  VARIABLES  
		//  
		//--------------------------------------------------------------------------  
		
		private BikeVO _ShopListBike;

		//--------------------------------------------------------------------------  
		//  
		//  CONSTANTS  
		//  
		//--------------------------------------------------------------------------  
		
		public const string NAME = "ShopListMediator";
		
		//--------------------------------------------------------------------------  
		//  
		//  PROPERTIES  
		//  
		//--------------------------------------------------------------------------  
		
		public ShopList ShopList
		{
			get { return ViewComponent as ShopList; }
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get { return new List<string> { Notes.BACKGROUND_IMAGE_CHANGED, Notes.BIKE_CHANGED, Notes.LANGUAGE_LOADED, Notes.APPLICATION_STATE_CHANGED }; }
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  CONSTRUCTOR  
		//  
		//--------------------------------------------------------------------------  
		
		public ShopListMediator(ShopList shopList)
			: base(NAME, shopList)
		{ 
			
		}
		
		//--------------------------------------------------------------------------  
		//  
		//  PUBLIC METHODS  
		//  
		//--------------------------------------------------------------------------  
		
		public override void OnRegister()
		{
			if (ShopList == null)
			{
				Debug.LogWarning("No ShopList assigned.");
				return;
			}

			LocalizationProxy localizationProxy = Facade.RetrieveProxy(LocalizationProxy.NAME) as LocalizationProxy;
			ShopList.SetKioskMode(localizationProxy.KioskMode);
			// Assigned rather than subscribed, so it replaces any earlier item-click handler on
			// the view.
			ShopList.OnShopItemClick = HandleShopItemClick;
			
			ShopList.OnClick += HandleButtonClick;
			
			SendNotification(Notes.REGISTER_TEXT, new TextVO("APP_MODEL_SELECTION_MY_BIKE", ShopList.myBike ,true));
			SendNotification(Notes.REGISTER_TEXT, new TextVO("APP_CONFIGURATION_ITEMS", ShopList.itemOrItems ,true));
			SendNotification(Notes.REGISTER_TEXT, new TextVO("APP_CTA_DEALER", ShopList.ContactText ,true));
			SendNotification(Notes.REGISTER_TEXT, new TextVO("APP_CTA_TESTRIDE", ShopList.BookText ,true));
			SendNotification(Notes.REGISTER_TEXT, new TextVO("APP_CTA_SHARE", ShopList.ShareText ,true));
		}
		
		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case Notes.APPLICATION_STATE_CHANGED:
					if(TheApplicationProxy.State == ApplicationState.ShopList)
					{
						// Must be set before Update, which builds the list from this snapshot.
						_ShopListBike = TheBikeProxy.Bike.Clone();
						ShopList.Show(0.3f);
						Update();
					}
					else
					{
						// Every other state hides the list, whether or not it was shown.
						ShopList.Hide(0.3f);
					}
					break;
				
				case Notes.BACKGROUND_IMAGE_CHANGED:
					ShopList.SetBackgroundImage(notification.Body as Sprite);
					break;

				case Notes.BIKE_CHANGED:
				case Notes.LANGUAGE_LOADED:
					// Changes that arrive while the list is hidden are skipped; the next entry
					// into ShopList rebuilds everything.
					if(this.ShopList.Visible)
					{
						Update();
					}
					break;
			}
		}

		private void Update()
		{
			// Accessories added on the live bike are appended to the snapshot; Accessories is a set,
			// so an accessory already in it is not added again.
			foreach(BikeItemVO item in TheBikeProxy.Bike.Accessories)
			{
				_ShopListBike.Accessories.Add(item);
			}

			// Built from the snapshot, so an accessory removed from the live bike still appears,
			// with IsOption false.
			ShopList.UpdateList(GetList());
			ShopList.UpdatePrice(ThePricingProxy.TotalPriceFormatted);
			ShopList.UpdateBikeType(TheBikeProxy.Bike.Variant.Title.ToUpper(), ThePricingProxy.BikePriceFormatted);

			ColorsProxy colorsProxy = Facade.RetrieveProxy(ColorsProxy.NAME) as ColorsProxy;
			// The sprite arrives through a promise, so the color row fills in after the rest. It
			// uses the live bike's color as read when the promise resolves.
			colorsProxy.GetSpriteByID(TheBikeProxy.Bike.Color.ID, TheBikeProxy.Bike.Color.VariantID).Then(delegate (Sprite theSprite) { ShopList.UpdateColorItem(CreateShopListItem(TheBikeProxy.Bike.Color, theSprite));});
		}

		//--------------------------------------------------------------------------  
		//  
		//  PROTECTED METHODS  
		//  
		//--------------------------------------------------------------------------  
		
		//--------------------------------------------------------------------------  
		//  
		//  PRIVATE METHODS  
		//  
		//--------------------------------------------------------------------------  

		private void HandleButtonClick(string aName)
		{
			switch (aName)
			{
				case ShopList.CLOSE_BUTTON_NAME:
				
					ApplicationState lastState = TheApplicationProxy.GetLastState();
					// Goes back to the state reported by GetLastState instead of a fixed one.
					SendNotification(Notes.SET_APPLICATION_STATE, lastState);
					break;
				
				case ShopList.DEALER_BUTTON_NAME:
					AnalyticsProxy.TrackEvent("FindDealer", "ShopList", AnalyticsProxy.GetVariantName());
					SendNotification(Notes.OPEN_EXTERNAL_LINK, TheLinksProxy.GetFindDealerLink());
					break;
				
				case ShopList.TEST_RIDE_BUTTON_NAME:
					AnalyticsProxy.TrackEvent("TestRide", "ShopList", AnalyticsProxy.GetVariantName());
					SendNotification(Notes.OPEN_EXTERNAL_LINK, TheLinksProxy.GetBookLink());
					break;
				
				case ShopList.SHARE_BUTTON_NAME:
					AnalyticsProxy.TrackEvent("Configurator", "Share", AnalyticsProxy.GetVariantName());
					SendNotification(Notes.SHARE);
					break;
			}
		}

		private void HandleShopItemClick(string aID, bool aIsOption)
		{
			// IsOption marks items currently on the live bike: clicking one sends REMOVE_ITEM, and
			// clicking any other sends ADD_ITEM.
			if(!aIsOption)
			{
				SendNotification(Notes.ADD_ITEM, aID);
			}
			else
			{
				SendNotification(Notes.REMOVE_ITEM, aID);
			}
		}

		private bool IsAdded(BikeItemVO aItem)
		{
			BikeVO bike = TheBikeProxy.Bike;
			// True for the live bike's pack or for an accessory it contains. Any other item type
			// counts as not added.
			return bike.Pack == aItem || (aItem is AccessoryVO && bike.Accessories.Contains((AccessoryVO) aItem));
		}

		private List<ShopListItem> GetList()
		{
			ShopListModel shopListModel = new ShopListModel(_ShopListBike);
			List<BikeItemVO> itemVOs = shopListModel.GetShoppingList();
			List<ShopListItem> theItems = new List<ShopListItem>();

			// Items keep the order returned by GetShoppingList.
			itemVOs.ForEach(delegate(BikeItemVO theItem) { theItems.Add(CreateShopListItem(theItem)); });

			return theItems;
		}

		private ShopListItem CreateShopListItem(BikeItemVO aItem)
		{
			return new ShopListItem
			{
				ID = aItem.ID,
				Title = aItem.Description,
				Price = LanguageUtilities.GetFormattedPrice(aItem.Price, true),
				IsOption = IsAdded(aItem)
			};
		}

		/// <summary>
		/// The color row is never an option, so a click on it would reach HandleShopItemClick as
		/// ADD_ITEM.
		/// </summary>
		private ShopListItem CreateShopListItem(ColorMapVO aItem, Sprite icon)
		{
			return new ShopListItem
			{
				ID = aItem.ID,
				Title = aItem.Name,
				Price = LanguageUtilities.GetFormattedPrice(aItem.Price, true),
				IsOption = false,
				Image = icon
			};
		}
		//--------------------------------------------------------------------------  
		//  
		//  EVENT HANDLERS  
		//  
		//--------------------------------------------------------------------------  
		
		
	}
}
