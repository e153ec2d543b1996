using Lorneren.Bikes.Controller;
using Lorneren.Bikes.Model.VO;

namespace Lorneren.Bikes.Model.Proxies
{
	/// <summary>
	/// Pricing proxy class.
	/// 
	/// This proxy will assist in manipulating the price of bikes
	/// whenever the asset changes, as per below:
	/// Default bike price is the variant price: Total price = Variant Price
	/// When color is selected, if the Color has a price that is different, take that into account: Total price = Color Price
	/// When items are added to the shopping list, add the total of those: Total price = Bike Price + shopping list items
	/// </summary>
	public class PricingProxy : BaseProxy
    {
        //=========================== PUBLIC PROPERTIES ===========

        public const string NAME = "PricingProxy";

        public float VariantPrice { get { return GetVariantPrice(TheBikeProxy.Bike.Variant); } }

        public float BikePrice { get { return GetBikePrice(TheBikeProxy.Bike); } }

        public float TotalPrice { get { return GetTotalPrice(TheBikeProxy.Bike); } }

        public string VariantPriceFormatted { get { return LanguageUtilities.GetFormattedPrice(VariantPrice); } }

        public string BikePriceFormatted { get { return LanguageUtilities.GetFormattedPrice(BikePrice); } }

        public string TotalPriceFormatted { get { return LanguageUtilities.GetFormattedPrice(TotalPrice); } }

        //=========================== PUBLIC METHODS ==============

        //=========================== PROTECTED METHODS ==========

        //=========================== CONSTRUCTOR =================
        public PricingProxy() : base(NAME)
        {
        }

        //=========================== EVENT HANDLERS =============

        //=========================== GETTERS | SETTERS ==========

        public float GetColorPrice(ColorMapVO aColor)
        {
            if (aColor == null) return 0;
            return aColor.Price;
        }

        public float GetVariantPrice(VariantVO aVariant)
        {
            if (aVariant == null) return 0;
            return aVariant.Price;
        }

        /// <summary>
        /// Returns the total bike price including given color or default color
        /// if there is one, otherwise just returns the variant price
        /// </summary>
        /// <param name="aBike"></param>
        /// <returns></returns>
        public float GetBikePrice(BikeVO aBike)
        {
			// Works out the price before accessories: the variant price, replaced by the colour
			// price when both are positive and differ. For example, a variant at 9000 with a
			// colour at 9500 gives 9500. If either is 0 the variant price is kept.
			if (aBike == null) return 0;
            float output = GetVariantPrice(aBike.Variant);
			float colorPrice = GetColorPrice(aBike.Color);
            // A colour price of 0 or below never overrides, and neither does any colour when the
            // variant price is 0.
            if (output > 0 && colorPrice > 0 && output != colorPrice) {
                output = colorPrice;
            }
            
            return output;
        }

        protected float GetShopListPrice(BikeVO aBike) {
			// A new ShopListModel is built on every call, so each price read rebuilds the shopping
			// list for that bike.
			ShopListModel shopList = new ShopListModel(aBike);
            var shoppingList = shopList.GetShoppingList();

			float price = 0;
            shoppingList.ForEach(theItem =>
            {
				price += theItem.Price;
			});

            return price;
        }

		/// <summary>
		/// This is the bike price plus the sum of the shopping list items. For example, 9500 plus
		/// accessories of 200 and 300 gives 10000.
		/// </summary>
		public float GetTotalPrice(BikeVO aBike) {
			return GetBikePrice(aBike) + GetShopListPrice(aBike);
		}

		public string GetTotalPriceFormatted(BikeVO aBike) {
			return LanguageUtilities.GetFormattedPrice(GetTotalPrice(aBike));
		}

	}
}
