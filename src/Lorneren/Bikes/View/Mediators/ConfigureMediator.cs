/*
 * Connects the configure panel with the configure, product, bike and application proxies.
 * OnRegister initialises the panel and binds each of its callbacks to a handler here. Application
 * state, language, bike and orientation notifications go through CheckShowState to SetState, which
 * picks what the panel shows for the current ApplicationState and sets or clears the 3D preview.
 * Variant and model changes rebuild the category menu, and category or bike item changes refresh
 * the open list. User actions mostly update ConfigureProxy and send SetApplicationState instead of
 * redrawing the panel directly.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components.Configure;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class ConfigureMediator : BaseMediator
	{
		public new const string NAME = "ConfigureMediator";

		/// <summary>
		/// Returns null when the view component is missing or is not a ConfigurePanelView.
		/// </summary>
		public Lorneren.Bikes.View.Components.Configure.ConfigurePanelView ConfigurationView
		{
			get { return ViewComponent as Lorneren.Bikes.View.Components.Configure.ConfigurePanelView; }
		}

		/// <summary>
		/// A new list is built on each call, and every name in it needs a matching case in
		/// HandleNotification.
		/// </summary>
		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>()
				{
					"ApplicationStateChanged",
					"LanguageLoaded",
					"BikeChanged",
					"VariantChanged",
					"ModelChanged",
					"ScreenOrientationChanged",
					"AccessoryCategoryIdChanged",
					"BikeItemChanged"
				};
			}
		}

		//------------------------------------
		//______________________________
		public ConfigureMediator(Lorneren.Bikes.View.Components.Configure.ConfigurePanelView aConfiguratorMenu) : base(NAME, aConfiguratorMenu) { }

		//------------------------------------
		//______________________________
		public override void OnRegister()
		{
			// Without a panel it returns before Initialize and before any callback is bound, so no
			// user action can reach the handlers below.
			if (ConfigurationView == null)
			{
				Debug.LogWarning("No ConfiguratorMenu assigned.");
				return;
			}
			// The panel is initialised before its callbacks are assigned.
			ConfigurationView.Initialize();
			// Accessories and packs share one add handler and one remove handler, and
			// HandleAddItem tells them apart by looking the ID up as a pack.
			ConfigurationView.AddAccessory = HandleAddItem;
			ConfigurationView.AddPack = HandleAddItem;
			ConfigurationView.RemoveAccessory = HandleRemoveItem;
			ConfigurationView.RemovePack = HandleRemoveItem;
			ConfigurationView.SelectCategory = HandleSelectCategory;
			ConfigurationView.SelectAccessory = HandleSelectAccessory;
			ConfigurationView.SelectPack = HandleSelectPack;
			ConfigurationView.SelectPackAccessory = HandleSelectPackAccessory;
			ConfigurationView.SelectNextPackAccessory = HandleSelectNextPackAccessory;
			ConfigurationView.SelectPreviousPackAccessory = HandleSelectPreviousPackAccessory;
			ConfigurationView.ClosePackDetailsOverlay = HandleClosePackDetailsOverlay;
			ConfigurationView.ExpandItem = HandleExpandItem;
			ConfigurationView.CollapseItem = HandleCollapseItem;
		}

		//------------------------------------
		//______________________________
		public override void HandleNotification(INotification aNotification)
		{
			var name = aNotification.Name;

			switch (name) {
				case "ApplicationStateChanged":
				case "LanguageLoaded":
				case "BikeChanged":
				case "ScreenOrientationChanged":
					CheckShowState();
					break;

				case "VariantChanged":
				case "ModelChanged":
					HandleBikeChange();
					break;

				case "AccessoryCategoryIdChanged":
					// The `as` cast turns a non-string body into null, and ShowAccessoryList then
					// clears the panel's category and lists nothing.
					ShowAccessoryList(aNotification.Body as string);
					break;

				case "BikeItemChanged":
					HandleBikeItemChanged(aNotification.Body as BikeItemVO);
					break;
			}
		}

		//------------------------------------
		//______________________________
		void HandleBikeChange()
		{
			if (TheProductDataProxy.IsModelConfigurable(""))
			{
				// The selected category is reset so that a category from the previous model does
				// not stay open.
				TheConfigureProxy.CurrentAccessoryCategoryID = null;
				var accessoryCategoryIDs = TheConfigureProxy.GetAccessoryCategoryIDs("");
				var filteredCategoryIDs = new List<AccessoryCategoryItemVO>();

				foreach (var vo in accessoryCategoryIDs)
				{
					// Colour is always kept, and any other category is kept only when it has at
					// least one accessory. For example, Colour, Seats with 0 items and Bags with 3
					// give a menu of Colour and Bags.
					if (vo.CatergoryID == "Colour" || (vo.CatergoryID != "Colour" && (TheConfigureProxy.GetAccessoriesByCategory(vo.CatergoryID)).Count > 0))
					{
						filteredCategoryIDs.Add(vo);
					}
				}

				ConfigurationView.PopulateCategories(filteredCategoryIDs);

				var categoryIds = new List<string>();

				// This loop reads the unfiltered list, so SetAccessoryLists gets every non-Colour
				// category, including the empty ones dropped from the menu.
				foreach (var vo in accessoryCategoryIDs)
				{
					if (vo.CatergoryID != "Colour")
					{
						categoryIds.Add(vo.CatergoryID);
					}
				}
				ConfigurationView.SetAccessoryLists(categoryIds);
			}
		}

		void HandleBikeItemChanged(BikeItemVO bikeItem)
		{
			// Nothing needs refreshing while no accessory category is open.
			var category = TheConfigureProxy.CurrentAccessoryCategoryID;
			if (category == null)
			{
				return;
			}

			var accessories = GetAccessories(category);

			if (accessories != null)
			{
				// The options of the open category are rebuilt so that their IsOption flags follow
				// the bike's new items.
				ConfigurationView.UpdateOptions(category, accessories);
			}
		}

		//------------------------------------
		//______________________________
		ConfigureItem Convert(AccessoryVO aItem)
		{
			// An accessory counts as chosen when it is either in the bike's accessories or among
			// its kit items.
			var accessorySelected = TheBikeProxy.Bike.GetKitItems().Contains(aItem);
			var startingPrice = aItem.Price;

			return new ConfigureItem()
			{
				ID = aItem.ID,
				Title = aItem.Description.ToUpper(),
				Description = aItem.Remark,
				Price = LanguageUtilities.GetFormattedPrice(startingPrice, true),
				IsOption = TheBikeProxy.Bike.Accessories.Contains(aItem) | accessorySelected
			};
		}

		//------------------------------------
		//______________________________
		ConfigureItem Convert(PackVO aItem)
		{
			var startingPrice = aItem.Price;

			// IsOption is true only when this pack is the bike's current pack, and ChildCount is
			// the number of accessories in the pack.
			return new ConfigureItem()
			{
				ID = aItem.ID,
				Title = aItem.Description.ToUpper(),
				Description = aItem.Remark,
				Price = LanguageUtilities.GetFormattedPrice(startingPrice, true),
				IsOption = TheBikeProxy.Bike.Pack == aItem,
				ChildCount = aItem.Accessories.Count
			};
		}

		void CheckShowState()
		{
			// In portrait the panel is always hidden, whatever the application state.
			if (TheApplicationProxy.IsLandscapeOrientation())
			{
				SetState(TheApplicationProxy.State);
			}
			else
			{
				ConfigurationView.Hide();
			}
		}

		//------------------------------------
		//______________________________
		void SetState(ApplicationState aState)
		{
			// Show nothing outside the configure states or if bike is not set
			if (!ApplicationProxy.IsConfigState(aState) || (TheBikeProxy.Bike == null))
			{
				ConfigurationView.Hide();
				// Leaving for ShopList keeps the current preview, while every other non-configure
				// state clears it.
				if (aState != ApplicationState.ShopList)
				{
					SendNotification("ClearPreview");
				}
				return;
			}
			else
			{
				// Menu visibility is set before Show, and the category comes from the proxy before
				// the per-state switch. ConfigureColor then overrides it with "Colour".
				ConfigurationView.IsMenuVisible = TheProductDataProxy.IsModelConfigurable("");
				ConfigurationView.Show();
				ConfigurationView.SetCategory(TheConfigureProxy.CurrentAccessoryCategoryID);
				// The ID stays null except in the pack detail and accessory detail states. Those
				// states send PreviewItem with the item's ID, and all others send ClearPreview.
				string previewItemId = null;

				// Set the correct view state for the current CurrentApplicationState
				switch (aState)
				{
					case ApplicationState.ConfigurePacksList:
						{
							var packs = TheConfigureProxy.GetPacks();
							ConfigurationView.ShowPacks(packs.ConvertAll<ConfigureItem>(aItem => Convert(aItem)));
						}
						break;

					case ApplicationState.ConfigurePacksDetail:
						{
							var pack = TheConfigureProxy.CurrentPack;
							// Each accessory of the pack is converted through the AccessoryVO
							// overload after an `as` cast.
							ConfigurationView.ShowPackDetails(Convert(pack), pack.Accessories.ConvertAll<ConfigureItem>(aItem => Convert(aItem as AccessoryVO)));
							previewItemId = pack.ID;
						}
						break;

					case ApplicationState.ConfigureDetails:
						{
							var accessory = TheConfigureProxy.CurrentDetailsAccessory;
							ConfigurationView.ShowAccessoryDetails(Convert(accessory));
							previewItemId = accessory.ID;
						}
						break;

					case ApplicationState.ConfigureColor:
						ConfigurationView.SetCategory("Colour");
						ConfigurationView.Clear();
						break;

					case ApplicationState.ConfigureCategoryList:
						ShowAccessoryList(TheConfigureProxy.CurrentAccessoryCategoryID);
						break;

					default:
						// Any other configure state clears the selected category through the
						// proxy's setter and empties the panel.
						TheConfigureProxy.SetCurrentAccessoryCategoryID(null);
						ConfigurationView.Clear();
						break;
				}

				if (previewItemId == null)
				{
					SendNotification("ClearPreview");
				}
				else
				{
					SendNotification("PreviewItem", previewItemId);
				}

			}
		}

		List<ConfigureItem> GetAccessories(string aCategoryID = null)
		{
			// A null category falls back to the proxy's current one.
			if (aCategoryID == null)
			{
				aCategoryID = TheConfigureProxy.CurrentAccessoryCategoryID;
			}

			var group = EnumUtilities.GroupToConfiguration(aCategoryID);
			List<ConfigureItem> configureItems = null;

			// When EnumUtilities maps the category to the Pack group, every pack is listed
			// regardless of the ID. Otherwise only the accessories of that category are listed.
			if (group == ConfigurationGroup.Pack)
			{
				configureItems = TheConfigureProxy.GetPacks().ConvertAll<ConfigureItem>(aItem => Convert(aItem));
			}
			else
			{
				configureItems = TheConfigureProxy.GetAccessoriesByCategory(aCategoryID).ConvertAll<ConfigureItem>(aItem => Convert(aItem));
			}

			return configureItems;
		}

		void ShowAccessoryList(string aCategoryID = null)
		{
			var configureItems = GetAccessories(aCategoryID);
			// The category is set before the null check, so the panel's selection follows even
			// when nothing gets listed.
			ConfigurationView.SetCategory(aCategoryID);
			if (aCategoryID == null || configureItems == null)
			{
				return;
			}

			ConfigurationView.ShowAccessories(aCategoryID, configureItems);
		}

		void ShowPacksOverlay(bool aDoShow)
		{
			if (aDoShow)
			{
				// The position shown is 1-based: index 0 in a pack of 4 accessories shows as 1 of
				// 4.
				ConfigurationView.ShowPackDetailOverlay(Convert(TheConfigureProxy.CurrentPackAccessory), TheConfigureProxy.GetCurrentPackAccessoryIndex() + 1, TheConfigureProxy.CurrentPack.Accessories.Count);
			}
			else
			{
				ConfigurationView.HidePackDetailOverlay();
			}
		}

		void HandleShowMissingAccessoryIcon(bool aShow)
		{
			// Every show or hide of the missing-accessory icon in this mediator goes through this
			// notification.
			SendNotification("ShowMissingAccessoryIcon", aShow);
		}

		#region HANDLERS

		//------------------------------------
		//______________________________
		void HandleSelectCategory(string aCategory)
		{
			// The icon is hidden on any category selection.
			HandleShowMissingAccessoryIcon(false);

			// Colour clears the accessory category and switches to ConfigureColor. Selecting the
			// category that is already open sends no state change, but the analytics event is
			// logged in every case.
			if (aCategory == "Colour")
			{
				TheConfigureProxy.CurrentAccessoryCategoryID = null;
				SendNotification("SetApplicationState", ApplicationState.ConfigureColor);
			}
			else if (aCategory != TheConfigureProxy.CurrentAccessoryCategoryID)
			{
				TheConfigureProxy.SetCurrentAccessoryCategoryID(aCategory);
				SendNotification("SetApplicationState", ApplicationState.ConfigureCategoryList);
			}
			TheAnalyticsProxy.LogEvent("Configurator", AnalyticsProxy.GetScreenName(), AnalyticsProxy.GetVariantName(null));
		}

		//------------------------------------
		//______________________________
		void HandleSelectAccessory(string aID)
		{
			var accessory = TheProductDataProxy.GetAccessory(aID);
			if (accessory != null)
			{
				TheConfigureProxy.CurrentDetailsAccessory = accessory;
				// The state active before details are opened is stored before the switch, while it
				// is not yet ConfigureDetails.
				TheConfigureProxy.ConfigureDetailsBaseState = TheApplicationProxy.State;
				SendNotification("SetApplicationState", ApplicationState.ConfigureDetails);
			}
		}

		//------------------------------------
		//______________________________
		void HandleSelectPack(string aID)
		{
			var pack = TheProductDataProxy.GetPack(aID);
			if (pack != null)
			{
				TheConfigureProxy.CurrentPack = pack;
				// The pack is stored in the proxy before the state change, because SetState reads
				// CurrentPack when it shows ConfigurePacksDetail.
				SendNotification("SetApplicationState", ApplicationState.ConfigurePacksDetail);
			}
		}

		//------------------------------------
		//______________________________
		void HandleSelectPackAccessory(string aID)
		{
			// The overlay opens only when the proxy reports that it found and selected the
			// accessory.
			if (TheConfigureProxy.SetCurrentPackAccessoryByID(aID))
			{
				ShowPacksOverlay(true);
			}
		}

		void HandleAddItem(string aID)
		{
			SendNotification("AddItem", aID);
			// AddItem is sent first. The icon is shown only when the ID is not a pack and the
			// asset mapping for the current bike has no entry for it.
			if (TheProductDataProxy.GetPack(aID) == null && !TheAssetMappingProxy.HasAssetInMapping(TheBikeProxy.Bike, aID))
			{
				HandleShowMissingAccessoryIcon(true);
			}
		}

		void HandleRemoveItem(string aID)
		{
			SendNotification("RemoveItem", aID);
			// Removing any item always hides the icon.
			HandleShowMissingAccessoryIcon(false);
		}

		void HandleClosePackDetailsOverlay()
		{
			ShowPacksOverlay(false);
		}

		private void HandleCollapseItem(string aID)
		{
			HandleShowMissingAccessoryIcon(false);
		}

		private void HandleExpandItem(string aID)
		{
			// Expanding shows the icon only for an item that the proxy reports as configured and
			// missing, and collapsing always hides it.
			var showMissingIcon = TheConfigureProxy.IsItemConfiguredAndMissing(aID);
			HandleShowMissingAccessoryIcon(showMissingIcon);
		}

		void HandleSelectPreviousPackAccessory()
		{
			// The proxy supplies the neighbouring accessory, which becomes current before the
			// overlay is redrawn with its new position.
			TheConfigureProxy.CurrentPackAccessory = TheConfigureProxy.GetPreviousAccessory();
			ShowPacksOverlay(true);
		}

		void HandleSelectNextPackAccessory()
		{
			TheConfigureProxy.CurrentPackAccessory = TheConfigureProxy.GetNextAccessory();
			ShowPacksOverlay(true);
		}

		#endregion
	}
}
