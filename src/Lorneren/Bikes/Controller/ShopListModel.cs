/*
 * Builds the shopping list for a bike. The selected pack comes first, then each kit among the
 * bike's accessories, then the remaining accessories that fit the bike's colour and variant. A
 * HashSet copy of the accessories is used up as the list grows: ParseList removes each pack or kit
 * and the accessories it contains, so an item bundled in a pack or kit is not listed again on its
 * own. Proxies are fetched from the facade singleton on each access.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Assets.Source.LornerenBikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies.ProductData;

namespace Lorneren.Bikes.Controller
{
    public class ShopListModel
    {
        public BikeVO TheBike;

        private ProductDataProxy TheProductDataProxy
        {
            get { return ApplicationFacade.GetInstance().RetrieveProxy(ProductDataProxy.NAME) as ProductDataProxy; }
        }

        private BikeProxy TheBikeProxy
        {
            get { return ApplicationFacade.GetInstance().RetrieveProxy(BikeProxy.NAME) as BikeProxy; }
        }

        public ShopListModel(BikeVO aBike)
        {
            TheBike = aBike;
        }

        public List<BikeItemVO> GetShoppingList()
        {
            List<BikeItemVO> result = new List<BikeItemVO>();
            // Working on a copy leaves TheBike.Accessories untouched by the removals below and
            // merges duplicate entries.
            HashSet<BikeItemVO> allAccessories = new HashSet<BikeItemVO>(TheBike.Accessories);
            PackVO currentPack = TheBike.Pack;

            //We parse the current pack to remove accessories that it contains
            if (currentPack != null)
            {
                result.Add(currentPack);
                ParseList(allAccessories, currentPack);
            }

            //We then compare with the kit list so we remove both the related accessories of kits and the same reference kit 
            GetItemsByType(BikeItemType.KIT, allAccessories).ForEach(kit => 
            { 
                // GetItemsByType builds its list before ForEach runs, so removing from
                // allAccessories inside this lambda does not change the set being enumerated. A
                // kit the pack already removed is not in the set, so it is not listed again.
                result.Add(kit);
                ParseList(allAccessories, kit);
            });


            //With what is left, we don't want the hidden accessories, then we send important accessories
            foreach (BikeItemVO accessory in allAccessories)
            {
                // Only accessories that pass both checks for the bike's current colour ID and
                // variant are listed; an accessory that fails IsColourGood is dropped even though
                // it is on the bike.
                if (accessory.IsColourGood(TheBike.Color.ID) && accessory.IsVariantGood(TheBike.Variant.Variant))
                {
                    result.Add(accessory);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the items of the given type in the set's enumeration order, which HashSet does
        /// not guarantee.
        /// </summary>
        public List<BikeItemVO> GetItemsByType(BikeItemType type, HashSet<BikeItemVO> items)
        {
            List<BikeItemVO> result = new List<BikeItemVO>();
            foreach(BikeItemVO item in items)
            {
                if(item.Type == type)
                    result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Removes from the set the item's direct accessories, then one level further their own
        /// accessories, and finally the item itself. The nested call passes internalizing as true,
        /// so it does not go deeper than that second level. A null set returns at once.
        /// </summary>
        private void ParseList(HashSet<BikeItemVO> list, BikeItemVO item, bool internalizing = false)
        {
            if (list == null) return;
            if (item.Accessories != null)
            {
                int i = item.Accessories.Count;
                // i-- > 0 visits the indices from Count-1 down to 0; a Count of 3 gives 2, 1 and
                // 0.
                while (i-- > 0)
                {
                    BikeItemVO accessory = item.Accessories[i];
                    if (list.Contains(accessory))
                    {
                        list.Remove(accessory);
                    }
                    //We go in our parent accessory remove items, that exist
                    if (!internalizing && accessory.Accessories != null)
                    {
                        ParseList(list, accessory, true);
                    }
                }

            }

            if (list.Contains(item))
            {
                list.Remove(item);
            }

        }

        private bool IsAdded(BikeItemVO aItem)
        {
            BikeVO currentBike = TheBikeProxy.Bike;
            return (currentBike.Pack == aItem || (aItem is AccessoryVO && currentBike.Accessories.Contains((AccessoryVO)aItem)));
        }
    }
}
