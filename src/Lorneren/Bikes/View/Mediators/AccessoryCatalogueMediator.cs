/*
 * Runs the accessory catalogue screen: it shows the view when the application state becomes
 * AccessoriesCatalogue, makes sure the catalogue for the current market is loaded, and builds the
 * item list from the view's filter state. Filter state lives in the view's BikeModels, Categories
 * and PriceRange. Popup callbacks change it, PopulateFilterOptions rebuilds the active-filter
 * chips, and PopulateView runs the proxy query again. Loading is asynchronous: LoadData raises the
 * activity indicator under requester "AC", and the "AccessoryCatalogueDataLoaded" notification
 * lowers it and populates the view. Thumbnails are fetched one at a time, and each finished fetch
 * starts the next.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using RSG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Lorneren.Bikes.Model.Proxies;
using System.Linq;
using Lorneren.Bikes.Model;

namespace Lorneren.Bikes.View.Mediators
{
	public class AccessoryCatalogueMediator : BaseMediator
	{
		public new const string NAME = "AccessoryCatalogueMediator";
		public override IEnumerable<string> ListNotificationInterests
		{
			get { return new List<string>() {"ApplicationStateChanged", "AccessoryCatalogueDataLoaded"}; }
		}
		
		public AccessoryCatalogueView View => ViewComponent as AccessoryCatalogueView;
        
        /// <summary>
        /// Holds the full number of filtered accessories, even though at most 50 of them are turned
        /// into list items.
        /// </summary>
        protected int _ItemCount;

        /// <summary>
        /// Maps filter values (category icon types, model ids) to display labels for the chips. It
        /// is filled only by PopulateFilterList, keeps the first label seen for a value, and is
        /// never emptied. A value whose list was never opened is shown by its raw value.
        /// </summary>
        protected Dictionary<string, string> _FilterLabels = new Dictionary<string, string>();
        
 
        public AccessoryCatalogueMediator(AccessoryCatalogueView aView) : base(AccessoryCatalogueMediator.NAME, aView)
        {

        }
        public override void OnRegister()
        {
	        // With no view attached, nothing is wired and no texts are registered.
	        if(View != null){
		        View.Hide();
		        View.OnUpdateFilter = OnUpdateFilter;
		        View.OnOpenFilter = OnOpenFilter;
		        View.OnClick = HandleButtonClick;
		        View.Popup.FilterMenu.OnFilterSelect = OnFilterSelect;
		        View.Popup.FilterMenu.OnFilterDelete = OnFilterDelete;
		        View.Popup.FilterMenu.OnClearAll = OnClearAll;
		        View.Popup.FilterList.BackButton.onClick.AddListener(OnFilterListClose);
		        View.Popup.PriceFilter.BackButton.onClick.AddListener(OnFilterListClose);
		        View.Popup.ViewItemsButton.onClick.AddListener(OnViewItems);
		        
				SendNotification("RegisterText", new TextVO("APP_MENU_ACCESSORIES_CATALOGUE",View.HeaderText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_FILTER",View.CategoryText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_FILTER_REFINE_RESULTS",View.Popup.FilterMenu.HeaderText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_CLEAR_ALL",View.Popup.FilterMenu.ClearAllText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_FILTER_BIKE_MODELS",View.Popup.FilterMenu.FilterButtons.BikeModelsText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_FILTER_CATEGORIES",View.Popup.FilterMenu.FilterButtons.CategoriesText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_FILTER_PRICE",View.Popup.FilterMenu.FilterButtons.PriceText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_VIEW_ITEMS",View.Popup.ViewItemsText, true));
                SendNotification("RegisterText", new TextVO("APP_CATALOGUE_NO_ITEMS_AVAILABLE",View.NoItemsText, false));
	        }
        }
		#region INotificationHandler
        public override void HandleNotification( INotification aNotification )
        {
            switch( aNotification.Name )
            {
                case "ApplicationStateChanged":
	                HandleApplicationState((ApplicationState)aNotification.Body);
                    break;

                case "AccessoryCatalogueDataLoaded":
	                HandleDataLoaded();
                    break;
            }
        }
        #endregion
        protected void HandleApplicationState(ApplicationState aState)
        {
	        // Each entry into the catalogue state calls LoadData again, so filters are reset on
	        // every visit.
	        var isState = aState == ApplicationState.AccessoriesCatalogue;
	        if(View != null){
		        if (isState)
		        {
			        View.Show(0.3f);
					LoadData();
		        }
		        else
		        {
			        View.Hide(0.3f, 0.4f);
		        }
	        }
        }

        protected void LoadData()
        {
	        // Loaded state is tracked per market, so switching market triggers a fresh load.
	        if(!TheCatalogueProxy.IsLoaded(TheLocalizationProxy.Market))
	        {
		        SendNotification("ShowActivityIndicator", "AC");
				TheCatalogueProxy.LoadData(TheLocalizationProxy.Market);
	        }
	        else
	        {
		        // Data is already cached, so the view is populated at once and no indicator is
		        // shown.
		        PopulateView(true);
	        }
        }

        /// <summary>
        /// Pairs with the "AC" show request in LoadData; the indicator stays up until this same id
        /// is hidden.
        /// </summary>
        protected void HandleDataLoaded()
        {
	        SendNotification("HideActivityIndicator", "AC");
	        PopulateView(true);
        }

        /// <summary>
        /// aViewStart is true only on first display; it clears all filters first and is passed on
        /// to View.Populate.
        /// </summary>
        protected void PopulateView(bool aViewStart)
        {
	        if (aViewStart)
	        {
		        ClearFilters();

	        }

	        View.Popup.FilterMenu.FilterButtons.HasPrices(TheCatalogueProxy.HasPrices);
	        var accessoriesList = TheCatalogueProxy.GetFilteredAccessories(View.BikeModels, View.Categories, View.PriceRange);
	        
	        var partNumTxt = TheLocalizationProxy.GetText("APP_CATALOGUE_FILTER_PART_NUMBER");
	        
	        _ItemCount = accessoriesList.Count;
	        // Only the first 50 accessories become items. The loop still runs to the end with the
	        // counter going negative. For example, 120 matches give 50 items while the count label
	        // shows 120.
	        var itemListLimit = 50;
	        // A fresh list is built, so every item starts with ThumbLoaded false and LoadThumbs
	        // starts over from the top.
	        View.MenuItems = new List<AccessoryCatalogueView.AccessoryItem>();
	        
	        foreach (var accessory in accessoriesList)
	        {
		        if (itemListLimit > 0)
		        {
			        var item = new AccessoryCatalogueView.AccessoryItem();
			        item.PartNumber = partNumTxt + ": " + accessory.PartNumber;
			        item.Label = accessory.Name;
			        item.Description = accessory.Description;
			        item.Price = LanguageUtilities.GetFormattedPrice(accessory.Price);
			        item.ImageUrl = accessory.ThumbnailUrl;
			        View.MenuItems.Add(item);
		        }
		        itemListLimit--;
	        }
	        
	        View.Populate(aViewStart);
	        View.SetItemCount(_ItemCount, TheLocalizationProxy.GetText("APP_CATALOGUE_FILTER_ITEMS"));
            LoadThumbs();
        }

        /// <summary>
        /// Finds the first item without a thumbnail, starts its fetch and stops. The callback marks
        /// that item done and calls this method again, so fetches run one after another. A failed
        /// fetch is also marked done so the chain does not stall. While the view is hidden the
        /// chain pauses; the next PopulateView starts it again.
        /// </summary>
        protected void LoadThumbs()
        {
	        if (!View.Visible)
		        return;
	        
	        foreach (var theItem in View.MenuItems)
	        {
		        if (!theItem.ThumbLoaded)
		        {
			        TheTexturesProxy.GetTexture(theItem.ImageUrl, TextureType.Thumbnail, false, progress => { })
										  .Then(texture =>
										  {
											  theItem.Image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
												  new Vector2(0.5f, 0.5f));
											  theItem.ThumbLoaded = true;
											  LoadThumbs();
										  })
										  .Catch(e =>
										  {
											  Debug.LogWarning("No media loaded for :" + theItem.ImageUrl);
											  theItem.ThumbLoaded = true;
											  LoadThumbs();
										  });
					// Leaves the loop so that only one texture request is in flight at a time.
					break;
		        }
	        }
        }
		#region IMediator

		/// <summary>
		/// Disposes the view when it exists; with a null view this does nothing.
		/// </summary>
		private void HandleHidden(object aSender, System.EventArgs aEventArgs)
        {
	        if(View == null)
				return;
			
			View.Dispose();
        }
		#endregion
		
		/// <summary>
		/// Names come from the filter menu's buttons; any other name is ignored.
		/// </summary>
		private void OnFilterSelect(string aName)
		{
			Debug.LogWarning("OnFilterSelect: " + aName);
			switch (aName)
			{
				case "BikeModelsButton":
					PopulateFilterList("Models");
					break;
				case "CategoriesButton":
					PopulateFilterList("Categories");
					break;
				case "PriceButton":
					PopulatePriceFilter();
					break;
			}
		}

		/// <summary>
		/// Removes the value from every filter list that holds it. If the value parses as a number
		/// equal to a price bound, that bound is reset to 0, which means unbounded. For example,
		/// range (100, 500) with "500" deleted becomes (100, 0). The drag bar is kept in step, then
		/// the chips and results are rebuilt.
		/// </summary>
		private void OnFilterDelete(string aValue)
		{
			if (View.BikeModels.Contains(aValue))
				View.BikeModels.Remove(aValue);
			if (View.Categories.Contains(aValue)) 
				View.Categories.Remove(aValue);

			float priceVal = 0;
			var newPriceRange = new Vector2(View.PriceRange.x, View.PriceRange.y);

			if (float.TryParse(aValue, out priceVal))
			{
				if (View.PriceRange.x == priceVal)
					newPriceRange = new Vector2(0, newPriceRange.y);
				if (View.PriceRange.y == priceVal)
					newPriceRange = new Vector2(newPriceRange.x, 0);
			}

			View.PriceRange = newPriceRange;
			View.Popup.PriceFilter.DragBar.SetSelectedPriceRange(newPriceRange);

			//Remove from Selected List
			if (View.Popup.FilterList.SelectedItems.Contains(aValue))
				View.Popup.FilterList.SelectedItems.Remove(aValue);
			
			PopulateFilterOptions();
			OnUpdateFilter();
		}
		
		private void OnClearAll()
		{
			AnalyticsProxy.TrackEvent("AccessoryCatalogue", "ACClearAll", "1");
			ClearFilters();
			OnUpdateFilter();
		}

		/// <summary>
		/// A price range of (0, 0) means no price filter, because PopulateFilterOptions adds a chip
		/// only for bounds above 0.
		/// </summary>
		private void ClearFilters()
		{
			View.BikeModels.Clear();
			View.Categories.Clear();
			View.PriceRange = new Vector2(0f, 0f);
			View.Popup.PriceFilter.DragBar.ResetFilter();
			View.Popup.FilterList.SelectedItems.Clear();
			PopulateFilterOptions();
		}

		private void HandleButtonClick(string aName)
		{
			switch (aName)
			{
				case "Close":
					SendNotification("SetApplicationState", ApplicationState.RangeMenu);
					break;
				case "Dealer":
					AnalyticsProxy.TrackEvent("FindDealer", "AccessoryCatalogue", AnalyticsProxy.GetVariantName());
					SendNotification("OpenExternalLink", TheLinksProxy.GetFindDealerLink());
					break;
			}
		}
		
		/// <summary>
		/// Gives the drag bar the catalogue's full min/max first and then the current selection, so
		/// the selection is placed within those limits.
		/// </summary>
		protected void PopulatePriceFilter()
		{
			var minMaxPrices = new Vector2(TheCatalogueProxy.MinPrice, TheCatalogueProxy.MaxPrice);
			var selectedPrices = new Vector2( View.PriceRange.x, View.PriceRange.y);
			View.Popup.PriceFilter.HeaderText.text = TheLocalizationProxy.GetText("APP_CATALOGUE_FILTER_PRICE").ToUpper();
			View.Popup.PriceFilter.DragBar.SetPriceRange(minMaxPrices);
			View.Popup.PriceFilter.DragBar.SetSelectedPriceRange(selectedPrices);
			View.Popup.PriceFilter.Show(0.2f);
		}
		
		/// <summary>
		/// "Categories" lists the catalogue categories. Any other type lists each bike range as a
		/// header item followed by its models. Header items are never marked selected and get no
		/// entry in _FilterLabels.
		/// </summary>
		protected void PopulateFilterList(string aType)
		{
			var menuItems = new List<AccessoryCatalogueFilterListView.FilterItem>();
			var headerText = "APP_CATALOGUE_FILTER_BIKE_MODELS";

			if (aType == "Categories")
			{
				headerText = "APP_CATALOGUE_FILTER_CATEGORIES";
				foreach (KeyValuePair<string, AccessoryCatalogueCategoryVO> cat in TheCatalogueProxy.GetCategories())
				{
					var item = new AccessoryCatalogueFilterListView.FilterItem();
					item.Type = aType;
					item.Label = cat.Value.IconName;
					item.Value = cat.Value.IconType;
					item.Selected = View.Categories.Contains(item.Value);
					item.Template = View.Popup.FilterList.FilterCategoryItemTemplate;
					if (!_FilterLabels.ContainsKey(item.Value))
						_FilterLabels.Add(item.Value, item.Label);
					menuItems.Add(item);
				}
			} 
			else 
			{
				foreach (BikeRangeVO range in TheProductDataProxy.BikeRanges)
				{
					var cItem = new AccessoryCatalogueFilterListView.FilterItem();
					cItem.Type = aType;
					cItem.Label = range.Name;
					cItem.Value = range.Id;
					cItem.Template = View.Popup.FilterList.FilterCategoryTemplate;
					menuItems.Add(cItem);
					
					var bikeCategoryModels = TheProductDataProxy.GetBikesByRangeAndCategory(range.Id, null);
					foreach (BikeCategoryModelVO model in bikeCategoryModels)
					{

						var item = new AccessoryCatalogueFilterListView.FilterItem();
						item.Type = aType;
						item.Label = model.Name;
						item.Value = model.Id;
						item.Selected = View.BikeModels.Contains(item.Value);
						item.Template = View.Popup.FilterList.FilterBikeItemTemplate;
						if (!_FilterLabels.ContainsKey(item.Value))
							_FilterLabels.Add(item.Value, item.Label);
						menuItems.Add(item);
					}
				}
			}

			View.Popup.FilterList.HeaderText.text = TheLocalizationProxy.GetText(headerText).ToUpper();
			View.Popup.FilterList.MenuItems = menuItems;
			View.Popup.FilterList.Populate();
			View.Popup.FilterList.Show(0.2f);
		}
		
		
		protected void OnUpdateFilter()
		{
			PopulateView(false);
		}

		protected void OnOpenFilter()
		{
			PopulateFilterOptions();
		}

		protected void OnFilterListClose()
		{
			UpdateFilterList();
		}

		protected void OnViewItems()
		{
			AnalyticsProxy.TrackEvent("AccessoryCatalogue", "ACViewItems", "1");
			UpdateFilterList(true);
		}

		/// <summary>
		/// Copies the popup's selected values into BikeModels or Categories, depending on which
		/// list the popup showed. The target list is cleared in place and the other list is left
		/// untouched. A price bound is kept only when it is narrower than the full range; for
		/// example, full (10, 900) with selected (10, 400) gives (0, 400).
		/// </summary>
		protected void UpdateFilterList(bool aCloseAll = false)
		{
			var selectedValues = View.Popup.FilterList.SelectedItems;
			// This holds the view's own list, so the Clear below changes the view's filter
			// directly.
			var updatedList = View.BikeModels;
			if (View.Popup.FilterList.FilterType == "Categories")
				updatedList = View.Categories;
			updatedList.Clear();
			foreach (var value in selectedValues)
			{
				if (!updatedList.Contains(value))
					updatedList.Add(value);
			}
			if(View.Popup.PriceFilter.DragBar.HasUpdatedFilter)
			{
				var selectedPrices = View.Popup.PriceFilter.DragBar.PriceRangeSelected;
				var maxPrices = View.Popup.PriceFilter.DragBar.PriceRange;
				var newPriceRange = new Vector2(0, 0);
				if (selectedPrices.x > maxPrices.x)
				{
					newPriceRange.x = selectedPrices.x;
				}
				if (selectedPrices.y < maxPrices.y)
				{
					newPriceRange.y = selectedPrices.y;
				}
				View.PriceRange = newPriceRange;
			}
			
			PopulateFilterOptions();
			
			// "View items" closes the whole popup. The back buttons close only the sub-lists and
			// leave the filter menu open.
			if (aCloseAll)
			{
				View.Popup.Hide(0.2f);
			}
			else
			{
				View.Popup.FilterList.Hide(0.2f);
				View.Popup.PriceFilter.Hide(0.2f);
			}
			OnUpdateFilter();
		}
		
		/// <summary>
		/// Builds chips in order: models, categories, minimum price, maximum price. It also joins
		/// their values into a string with a trailing comma, e.g. "m1,c2,100,", which is sent to
		/// analytics on every rebuild where any filter is active.
		/// </summary>
		protected void PopulateFilterOptions()
		{
			var options = new List<AccessoryCatalogueFilterMenuView.FilterOptionItem>();
			var filterString = "";
			
			foreach (string item in View.BikeModels)
			{
				var obj = new AccessoryCatalogueFilterMenuView.FilterOptionItem();
				obj.Type = AccessoryCatalogueFilterMenuView.FilterOptionType.MODEL;
				obj.Value = item;
				obj.Label =  _FilterLabels.ContainsKey(item) ? _FilterLabels[item] : item;
				options.Add(obj);
				filterString += obj.Value + ",";
			}
			
			foreach (string item in View.Categories)
			{
				var obj = new AccessoryCatalogueFilterMenuView.FilterOptionItem();
				obj.Type = AccessoryCatalogueFilterMenuView.FilterOptionType.CATEGORY;
				obj.Value = item;
				obj.Label =  _FilterLabels.ContainsKey(item) ? _FilterLabels[item] : item;
				options.Add(obj);
				filterString += obj.Value + ",";
			}
			
			if(View.PriceRange.x > 0)
			{
				var obj = new AccessoryCatalogueFilterMenuView.FilterOptionItem();
				obj.Type = AccessoryCatalogueFilterMenuView.FilterOptionType.PRICE_MIN;
				obj.Value = View.PriceRange.x.ToString();
				obj.Label = "> " + LanguageUtilities.GetFormattedPrice(View.PriceRange.x);
				options.Add(obj);
				filterString += obj.Value + ",";
			}
			
			if(View.PriceRange.y > 0)
			{
				var obj = new AccessoryCatalogueFilterMenuView.FilterOptionItem();
				obj.Type = AccessoryCatalogueFilterMenuView.FilterOptionType.PRICE_MAX;
				obj.Value = View.PriceRange.y.ToString();
				obj.Label = "< " + LanguageUtilities.GetFormattedPrice(View.PriceRange.y);
				options.Add(obj);
				filterString += obj.Value + ",";
			}
			
			if (filterString != "")
			{
				AnalyticsProxy.TrackEvent("AccessoryCatalogue", "ACFilter", filterString);
			}
			View.Popup.FilterMenu.PopulateFilterOptions(options);
		}
	}
}
