/*
 * Holds the configurator's current selection (pack, pack accessory, detail accessory, category,
 * range and details state) and filters product data against the current bike. Pack and accessory
 * queries keep only entries valid for the bike's variant and colour. Outside the "en" market they
 * also require a valid price. Results are sorted by descending price. Stepping through the current
 * pack's accessories wraps around in both directions. GetPacks and both accessory queries read
 * TheBikeProxy.Bike without a null check, so a bike must be set before they are called.
 */
using System.Collections.Generic;
using System.Linq;
using Lorneren.Bikes.Controller;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.VO;

namespace Lorneren.Bikes.Model.Proxies
{
    public class ConfigureProxy : BaseProxy
    {
        public const string NAME = "ConfigureProxy";

        public const string ACCESSORY_CATEGORY_COLOUR_ID = "Colour";
        public const string ACCESSORY_CATEGORY_PACKS_ID = "Packs";

        public ConfigureProxy() : base( NAME )
        {
        }

        public PackVO CurrentPack { get; set; }
        public AccessoryVO CurrentPackAccessory { get; set; }
        public AccessoryVO CurrentDetailsAccessory { get; set; }
        public string CurrentAccessoryCategoryID { get; set; }
        public string CurrentRangeID { get; set; }
        public string CurrentCategoryID { get; set; }
        public ApplicationState ConfigureDetailsBaseState { get; set; }

        /// <summary>
        /// Assigning the property directly skips the "AccessoryCategoryIdChanged" notification. Use
        /// this method when listeners must react.
        /// </summary>
        public void SetCurrentAccessoryCategoryID( string aID )
        {
            CurrentAccessoryCategoryID = aID;
            SendNotification("AccessoryCategoryIdChanged", aID);
        }

        /// <summary>
        /// CurrentPack must be set. If no accessory matches, a warning is logged,
        /// CurrentPackAccessory is left unchanged and false is returned. A match is cast to
        /// AccessoryVO.
        /// </summary>
        public bool SetCurrentPackAccessoryByID( string aID )
        {

            BikeItemVO itemVO = CurrentPack.Accessories.Find( ( aAccessory ) =>
            {
                return aAccessory.ID == aID;
            });

            if ( itemVO != null )
            {
                CurrentPackAccessory = (AccessoryVO) itemVO;
                return true;
            }
            else
            {
                UnityEngine.Debug.LogWarning( "No Pack Accessory found for : " + aID );
                return false;
            }


        }

        /// <summary>
        /// Compares by reference, not by ID. When the current accessory is null or not in the pack,
        /// 0 is returned, so navigation behaves as if the first accessory were selected.
        /// </summary>
        public int GetCurrentPackAccessoryIndex()
        {
            for ( int i = 0; i < CurrentPack.Accessories.Count; i++ )
            {
                if ( CurrentPack.Accessories[ i ] == CurrentPackAccessory )
                {
                    return i ;
                }
            }

            return 0;
        }

        public AccessoryVO GetNextAccessory()
        {
            // Example with 4 accessories: from index 3, (3 + 1) % 4 = 0, which wraps to the first.
            // The pack must hold at least one accessory.
            int index = ( GetCurrentPackAccessoryIndex() + 1 ) % CurrentPack.Accessories.Count;

            return (AccessoryVO) CurrentPack.Accessories[ index ];
        }

        public AccessoryVO GetPreviousAccessory()
        {
            // Example with 4 accessories: from index 0 the value is -1, and adding the count gives
            // 3, the last accessory.
            int index = GetCurrentPackAccessoryIndex() - 1;

            if ( index < 0 )
            {
                index += CurrentPack.Accessories.Count;
            }

            return (AccessoryVO) CurrentPack.Accessories[ index ];
        }

        /// <summary>
        /// Returns true only when the current bike has the ID among its accessories and the asset
        /// mapping proxy reports no asset for it. With no bike it returns false.
        /// </summary>
        public bool IsItemConfiguredAndMissing( string aID )
        {
            bool isAccessorySelected = false;

            if (TheBikeProxy.Bike != null)
            {
                foreach ( BikeItemVO acc in TheBikeProxy.Bike.Accessories)
                {
                    if ( acc.ID == aID )
                    {
                        isAccessorySelected = true;
                    }
                }

                if ( isAccessorySelected )
                {
                    return !TheAssetMappingProxy.HasAssetInMapping( TheBikeProxy.Bike, aID );
                }
            }
           
            return false;
        }

        public List<PackVO> GetPacks()
        {
            // The bike's variant and colour IDs are read inside the predicate, so they are read
            // once per pack.
            var refined = TheProductDataProxy.GetPacks( "" ).Values
                .Where(
                ( aPack ) =>
                {
                    string currentVariantId = TheBikeProxy.Bike.Variant.ID;
                    string currentColourId  = TheBikeProxy.Bike.Color.ID;

                    if ( !aPack.IsColourGood( currentColourId ) ) return false;
                    if ( !aPack.IsVariantGood( currentVariantId )) return false;
                    // The "en" market skips the price check entirely. Other markets need a valid
                    // price, and an empty colour ID is passed for packs.
                    if (TheLocalizationProxy.Market == "en") return true;

                    return aPack.IsPriceGood(TheLocalizationProxy.Market, "");
                }
            ).ToList();

            // OrderByDescending is a stable sort, so packs with equal prices keep their filtered
            // order.
            return refined
                .OrderByDescending(
                ( aPack ) =>
                {
                    return aPack.Price;
                }
            ).ToList();
        }

        public bool HasColourCategory()
        {
            // A variant with only one valid colour gives no colour category, because there is
            // nothing to choose between.
            var colours = TheProductDataProxy.GetValidColorsByVariant(null);
            return colours.Count > 1;
        }

        /// <summary>
        /// Rebuilds the full category list on every call. Asking for "Colour" returns the synthetic
        /// colour entry when HasColourCategory is true.
        /// </summary>
        public AccessoryCategoryItemVO GetAccessoryCategoryItemByID( string aId ) 
        {
            foreach ( AccessoryCategoryItemVO item in GetAccessoryCategoryIDs() )
            {
                if ( item.CatergoryID == aId ) return item;
            }

            return null;
        }

        public List<AccessoryCategoryItemVO> GetAccessoryCategoryIDs(string modelId = "")
        {
            var accessoryCategories = new List<AccessoryCategoryItemVO>();
            var accessoryCategoryIDs = TheProductDataProxy.GetAccessoryCategoryIDs(modelId);

            // The colour entry, when present, always comes first, ahead of the product data
            // categories. Its label is the localized text, or null if that key is missing.
            if (HasColourCategory())
            {
                accessoryCategories.Add(new AccessoryCategoryItemVO(
                        ConfigureProxy.ACCESSORY_CATEGORY_COLOUR_ID,
                        TheLocalizationProxy.GetText( "APP_CONFIGURATION_BROWSE_COLOUR", null ) ));
            }

            foreach (AccessoryCategoryItemVO accessoryCategory in accessoryCategoryIDs)
            {
                accessoryCategories.Add(accessoryCategory);
            }

            return accessoryCategories;
		}

        /// <summary>
        /// Returns null when product data has no accessory dictionary, and an empty list when
        /// nothing matches. Kit items are always excluded.
        /// </summary>
        public List<AccessoryVO> GetAccessoriesByCategory( string aID )
        {
            string currentColourId  = TheBikeProxy.Bike.Color.ID;
            string currentVariantId = TheBikeProxy.Bike.Variant.ID;

            var dict = TheProductDataProxy.GetAccessories("");
            if(dict != null){

				var refined = dict.Values
					.Where(
						( aAccessory ) =>
						{
							return 
								aAccessory.IsVariantGood( currentVariantId ) && 
								aAccessory.IsCategoryGood( aID ) && 
								aAccessory.IsColourGood( currentColourId ) && !aAccessory.IsKitItem;
						}
					)
					.Where(
						( aAccessory ) =>
						{
							if (TheLocalizationProxy.Market == "en") return true;
							// Unlike packs, the accessory price check is passed the bike's colour
							// ID.
							return aAccessory.IsPriceGood(TheLocalizationProxy.Market, currentColourId);
						}
					)
					.ToList();
				return refined
					.OrderByDescending(
						( aAccessory ) =>
						{
							return aAccessory.Price;
						}
					).ToList();	
			}

			return null;
        }

        /// <summary>
        /// Uses the same filtering, market rule and ordering as GetAccessoriesByCategory, but
        /// matches on the configuration group instead of the category ID.
        /// </summary>
        public List<AccessoryVO> GetAccessoriesByGroup( ConfigurationGroup aGroup )
        {
            string currentColourId = TheBikeProxy.Bike.Color.ID;
            string currentVariantId = TheBikeProxy.Bike.Variant.ID;

            var dict = TheProductDataProxy.GetAccessories("");
            if (dict != null)
            {
                var refined = dict.Values
                    .Where(
                        (aAccessory) =>
                        {
                            return
                                aAccessory.IsVariantGood(currentVariantId) &&
                                aAccessory.IsGroupGood(aGroup) &&
                                aAccessory.IsColourGood(currentColourId) && !aAccessory.IsKitItem;
                        }
                    )
                    .Where(
						( aAccessory ) =>
						{
							if (TheLocalizationProxy.Market == "en") return true;
							return aAccessory.IsPriceGood(TheLocalizationProxy.Market, currentColourId);
						}
					)
					.ToList();
                return refined
                    .OrderByDescending(
                        (aAccessory) =>
                        {
                            return aAccessory.Price;
                        }
                    ).ToList();
            }

            return null;
        }

        /// <summary>
        /// Builds a fresh shopping list from the current bike on each call. Without a bike it
        /// returns 0.
        /// </summary>
        public int GetAddedCount()
        {
            BikeVO bike = TheBikeProxy.Bike;
            if ( bike != null )
            {
                ShopListModel listModel = new ShopListModel( bike );
                return listModel.GetShoppingList().Count;
            }

            return 0;
        }
    }
}
