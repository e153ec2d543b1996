/*
 * Loads one locale's accessory catalogue from JSON and indexes it three ways: accessories by part
 * number, categories by icon type, and bike id to part numbers. LoadData clears the old state and
 * fetches the catalogue through TheJSONProxy. On success ParseData fills the indexes and the price
 * range, then "AccessoryCatalogueDataLoaded" is sent. GetFilteredAccessories narrows those indexes
 * by bike, category and price in turn. Until a load succeeds the indexes are empty and both prices
 * are NaN.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PureMVC.Patterns;
using Lorneren.Core.Configuration;
using Lorneren.Core.Model.VO;
using Lorneren.Core.Model.Enums;
using Lorneren.Bikes.Model.VO.API;

namespace Lorneren.Bikes.Model.Proxies
{
    public class AccessoryCatalogueProxy : BaseProxy
    {
        public const string NAME = "AccessoryCatalogueProxy";

        /// <summary>
        /// Set only after a successful fetch and cleared by ClearData, so IsLoaded is false while a
        /// request is in flight and after a failure.
        /// </summary>
        private string _LoadedLocale;
        public bool IsLoaded(string aLocale)
        {
            return _LoadedLocale == aLocale;
        }

        /// <summary>
        /// Keyed by part number; when a part number repeats across categories, the first parsed
        /// entry is kept.
        /// </summary>
        private Dictionary<string, AccessoryCatalogueDataVO> _Accessories = new Dictionary<string, AccessoryCatalogueDataVO>();
        /// <summary>
        /// Keyed by each category's IconType, which is an empty string when the JSON omits it.
        /// </summary>
        private Dictionary<string, AccessoryCatalogueCategoryVO> _Categories = new Dictionary<string, AccessoryCatalogueCategoryVO>();
        /// <summary>
        /// Bike id to the part numbers that fit it, with no repeats within a list.
        /// </summary>
        private Dictionary<string, List<string>> _BikeAcccessoryMapping = new Dictionary<string, List<string>>();
        /// <summary>
        /// NaN means no priced accessory has been parsed; only prices above zero update these
        /// bounds.
        /// </summary>
        private float _MinPrice = float.NaN;
        private float _MaxPrice = float.NaN;

        public float MinPrice { get { return _MinPrice; } }
        public float MaxPrice { get { return _MaxPrice; } }
        public bool HasPrices { get { return !float.IsNaN( _MinPrice ) && !float.IsNaN( _MaxPrice ); } }

        #region Proxy

        public AccessoryCatalogueProxy()
            : base(NAME)
        {

        }

        #endregion




        /// <summary>
        /// Returns the field itself, so callers see later changes made to it, but not the fresh
        /// dictionary that ClearData swaps in.
        /// </summary>
        public Dictionary<string, AccessoryCatalogueCategoryVO> GetCategories()
        {
            return _Categories;
        }


        /// <summary>
        /// Assigns new collections rather than emptying the old ones, so references handed out
        /// earlier keep their old contents.
        /// </summary>
        public void ClearData()
        {
            _Accessories = new Dictionary<string, AccessoryCatalogueDataVO>();
            _Categories = new Dictionary<string, AccessoryCatalogueCategoryVO>();
            _BikeAcccessoryMapping = new Dictionary<string, List<string>>();
            _MinPrice = float.NaN;
            _MaxPrice = float.NaN;
            _LoadedLocale = null;
        }

        /// <summary>
        /// Clears first, so during the request every query returns empty results. On failure, the
        /// error is logged and a network-error panel is requested whose response handler quits the
        /// application whatever the answer.
        /// </summary>
        public void LoadData(string aLocale)
        {
            ClearData();

            string url = Config.GetEndPoint(ApiEndpoint.AccessoryCatalogue, aLocale);

            TheJSONProxy.GetJSON(url, true, "catalogue")
                .Then(data => {

                    _LoadedLocale = aLocale;

                    var catalogueList = (ArrayList)data["categories"];



                    // ParseData does nothing when it receives null.
                    ParseData(catalogueList);
                    SendNotification("AccessoryCatalogueDataLoaded");
                })
                .Catch(e => {
                    Debug.LogError(e);
                    SendNotification("RequestNotificationPanel", new NotificationRequestVO
                    {
                        NotificationType = NotificationType.NetworkError,
                        ResponseHandler = (yesNo) =>
                        {
                            Application.Quit();
                        }
                    });
                }
            );
        }

        /// <summary>
        /// Applies the filters in this order: bike, category, price. A later filter intersects with
        /// the current list when that list has items, and otherwise takes all of its own matches.
        /// Example: bikes A→[p1,p2] and category X→[p2,p3] give [p2]. Adding a price range of (0,
        /// 50) then keeps p2 only if its price is 50 or less. The default Vector2 (0,0) means no
        /// price filter.
        /// </summary>
        public List<AccessoryCatalogueDataVO> GetFilteredAccessories(List<string> aBikeIds = null, List<string> aCategories = null, Vector2 aPriceRange = default(Vector2))
        {
            List<AccessoryCatalogueDataVO> accessoryList = new List<AccessoryCatalogueDataVO>();

            List<string> partNumberList = new List<string>();

            // Once any filter is supplied, the result is built from partNumberList even if that
            // list is empty; with no filters, every accessory is returned.
            bool isFiltered = false;
            // A price filter also switches the final sort from thumbnail presence to price.
            bool isIncludePricedOnly = false;

            if(aBikeIds != null && aBikeIds.Count > 0)
            {
                isFiltered = true;
                foreach(string bikeId in aBikeIds)
                {
                    if(_BikeAcccessoryMapping.ContainsKey(bikeId))
                    {
                        foreach(string item in _BikeAcccessoryMapping[bikeId])
                        {
                            if(!partNumberList.Contains(item))
                            {
                                partNumberList.Add(item);
                            }
                        }
                    }
                }
            }

            if(aCategories != null && aCategories.Count > 0)
            {
                isFiltered = true;
                List<string> filteredPartNumberList = new List<string>();
                List<string> partNumbersInCategory = new List<string>();
                foreach(string iconType in aCategories)
                {
                    if(_Categories.ContainsKey(iconType))
                    {
                        foreach(string item in _Categories[iconType].PartNumbers)
                        {
                            if(!partNumbersInCategory.Contains(item))
                            {
                                partNumbersInCategory.Add(item);
                            }
                        }
                    }
                }

                // The category list is intersected only if the bike filter produced items; an
                // empty bike result is replaced by all category matches.
                if(partNumberList.Count > 0)
                {
                    //verify the items exist in the biking list
                    foreach(string item in partNumberList)
                    {
                        if(partNumbersInCategory.Contains(item) && !filteredPartNumberList.Contains(item))
                        {
                            filteredPartNumberList.Add( item );
                        }     
                    }
                    partNumberList = filteredPartNumberList;
                }
                else
                {
                    partNumberList = partNumbersInCategory;
                }
            }

            // Either bound above zero turns the filter on; a zero bound is left open. Example:
            // (20, 0) keeps prices of 20 and above.
            if(aPriceRange.y > 0.0f || aPriceRange.x > 0.0f)
            {
                isFiltered = true;
                isIncludePricedOnly = true;
                List<string> filteredPartNumbersByPrice = new List<string>();
                // With no items from earlier filters, the price test scans every accessory
                // instead.
                if(partNumberList.Count > 0)
                {
                    foreach(string item in partNumberList)
                    {
                        if(_Accessories.ContainsKey(item))
                        {
                            // Both bounds are inclusive: with (10, 30), prices 10 and 30 both
                            // pass.
                            if(aPriceRange.x == 0.0f || aPriceRange.x <= _Accessories[item].Price)
                            {
                                if(aPriceRange.y == 0.0f || aPriceRange.y >= _Accessories[item].Price)
                                {
                                    if(!filteredPartNumbersByPrice.Contains(item))
                                    {
                                        filteredPartNumbersByPrice.Add( item );
                                    }
                                }
                            }
                        }
                    }
                    partNumberList = filteredPartNumbersByPrice;
                }
                else
                {
                    foreach(var pair in _Accessories)
                    {
                        if(aPriceRange.x == 0.0f || aPriceRange.x <= pair.Value.Price)
                        {
                            if(aPriceRange.y == 0.0f || aPriceRange.y >= pair.Value.Price)
                            {
                                if(!filteredPartNumbersByPrice.Contains(pair.Key))
                                {
                                    filteredPartNumbersByPrice.Add( pair.Key );
                                }
                            }
                        }
                    }

                    partNumberList = filteredPartNumbersByPrice;
                }
            }

            if(!isFiltered)
            {
                foreach(var pair in _Accessories)
                {
                    accessoryList.Add(pair.Value);
                }
            }
            else
            {
                
                // Looks up each surviving part number; the Contains check on the VO reference
                // keeps each accessory once.
                foreach(var item in partNumberList)
                {
                    if(_Accessories.ContainsKey(item) && !accessoryList.Contains(_Accessories[item]))
                    {
                        accessoryList.Add( _Accessories[item] );
                    }
                }
            }

            // OrderBy keeps the original order among equal keys. Without a price filter, entries
            // with thumbnails come first, because false sorts before true.
            if(isIncludePricedOnly)
            {
                accessoryList = accessoryList.OrderBy(aAccessory => aAccessory.Price).ToList();
            }
            else
            {
                accessoryList = accessoryList.OrderBy(aAccessory => aAccessory.NoThumb).ToList();
            }

            return accessoryList;
        }

        /// <summary>
        /// Expects a list of Hashtables and uses defaults for missing keys. An accessory without a
        /// part number is skipped entirely. An accessory listed under several categories appears in
        /// each of those categories but keeps only its first VO in _Accessories.
        /// </summary>
        void ParseData(ArrayList theData)
        {
            if (theData != null)
            {
                foreach (Hashtable catalogue in theData)
                {
                    AccessoryCatalogueCategoryVO categoryVO = new AccessoryCatalogueCategoryVO();
                    categoryVO.IsFeatured = catalogue.ContainsKey("isFeatured") ? System.Convert.ToBoolean(catalogue["isFeatured"]) : false;
                    categoryVO.IconType = catalogue.ContainsKey("iconType") ? (string)catalogue["iconType"] : "";
                    categoryVO.IconName = catalogue.ContainsKey("iconName") ? (string)catalogue["iconName"] : "";
                    categoryVO.FeaturedName = catalogue.ContainsKey("featuredName") ? (string)catalogue["featuredName"] : "";
                    categoryVO.FullName = catalogue.ContainsKey("fullName") ? (string)catalogue["fullName"] : "";

                    if(catalogue.ContainsKey("accessories"))
                    {
                        foreach (Hashtable accessory in (ArrayList)catalogue["accessories"])
                        {
                            AccessoryCatalogueDataVO accessoryVO = new AccessoryCatalogueDataVO();
                            accessoryVO.PartNumber = accessory.ContainsKey( "partNumber" ) ? (string)accessory[ "partNumber" ] : "";
                            string partNumber = accessoryVO.PartNumber;
                            if(!string.IsNullOrEmpty( partNumber ))
                            {
                                accessoryVO.Name = accessory.ContainsKey( "name" ) ? (string)accessory[ "name" ] : "";
                                accessoryVO.GlobalName = accessory.ContainsKey( "globalName" ) ? (string)accessory[ "globalName" ] : "";
                                accessoryVO.Description = accessory.ContainsKey( "description" ) ? (string)accessory[ "description" ] : "";
                                accessoryVO.ThumbnailUrl = accessory.ContainsKey( "thumbnailUrl" ) ? (string)accessory[ "thumbnailUrl" ] : "";
                                // NoThumb is true when the URL is empty or contains "no-image".
                                accessoryVO.NoThumb = string.IsNullOrEmpty(accessoryVO.ThumbnailUrl) || (!string.IsNullOrEmpty(accessoryVO.ThumbnailUrl) && accessoryVO.ThumbnailUrl.IndexOf("no-image") != -1);
                                // A missing price becomes 0, which leaves the accessory out of the
                                // MinPrice and MaxPrice bounds.
                                accessoryVO.Price = accessory.ContainsKey( "price" ) ? System.Convert.ToSingle( accessory[ "price" ] ) : 0.0f;
                                accessoryVO.InstallationPrice = accessory.ContainsKey( "installationPrice" ) ? System.Convert.ToSingle( accessory[ "installationPrice" ] ) : 0.0f;

                                // Example: parsed prices 0, 12.5 and 40 leave MinPrice 12.5 and
                                // MaxPrice 40. Repeated part numbers still take part, even though
                                // their VO is dropped below.
                                if(accessoryVO.Price > 0.0f)
                                {
                                    if( float.IsNaN(_MinPrice) || _MinPrice > accessoryVO.Price)
                                    {
                                        _MinPrice = accessoryVO.Price;
                                    }
                                    if(float.IsNaN(_MaxPrice) || _MaxPrice < accessoryVO.Price)
                                    {
                                        _MaxPrice = accessoryVO.Price;
                                    }
                                }

                                // Empty bike ids are ignored; each part number is added to a
                                // bike's list once.
                                if(accessory.ContainsKey( "bikeIds" ))
                                {
                                    ArrayList bikeList = (ArrayList)accessory["bikeIds"];
                                    if(bikeList != null)
                                    {
                                        foreach(string bikeId in bikeList)
                                        {
                                            if(!string.IsNullOrEmpty( bikeId ))
                                            {
                                                if(!_BikeAcccessoryMapping.ContainsKey(bikeId))
                                                {
                                                    _BikeAcccessoryMapping.Add( bikeId, new List<string>() );
                                                }
                                                if(!_BikeAcccessoryMapping[bikeId].Contains(partNumber))
                                                {
                                                    _BikeAcccessoryMapping[bikeId].Add( partNumber );
                                                }
                                            }                                        
                                        }
                                    }
                                }

                                if (!categoryVO.PartNumbers.Contains(accessoryVO.PartNumber))
                                {
                                    categoryVO.PartNumbers.Add(accessoryVO.PartNumber);
                                }

                                // The first VO seen for a part number wins; later duplicates only
                                // add to the category and bike mappings.
                                if (!_Accessories.ContainsKey(partNumber))
                                {
                                    _Accessories.Add(partNumber, accessoryVO);
                                }
                            }
                        }
                    }

                    // Icon types must be unique across categories, because Dictionary.Add throws
                    // on a repeated key.
                    _Categories.Add (categoryVO.IconType, categoryVO);
                }

                Debug.Log("Added: " + _Categories.Count + " categories");
                Debug.Log("Added: " + _BikeAcccessoryMapping.Count + " bike mapping");
                Debug.Log("Added: " + _Accessories.Count + " accessories");
            }
        }
    }
}
