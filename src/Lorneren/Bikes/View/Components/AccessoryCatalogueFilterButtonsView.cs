/*
 * Filter button bar for the accessory catalogue. It remembers whether prices exist and passes that
 * flag to SetButtonState for the button named "PriceButton", once on start and again on each
 * HasPrices call; Show and Hide only forward to the base class with a 0.2 s default.
 */
using UnityEngine;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies;
using Alsanex.UnityLib.UI;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
    public class AccessoryCatalogueFilterButtonsView : BaseButtonBehavior
    {
        public Text BikeModelsText;
        public Text CategoriesText;
        public Text PriceText;

        /// <summary>
        /// Starts as true, so the price button is on unless HasPrices(false) is called first.
        /// </summary>
        protected bool _HasPrices = true;

        protected override void OnStart()
        {
            base.OnStart();
            SetButtonState(_HasPrices, "PriceButton");

        }

        public override void Show(float aDuration = 0.2f, float aStartDelay = 0)
        {
            base.Show(aDuration, aStartDelay);
        }

        public override void Hide(float aDuration = 0.2f, float aEndDelay = 0)
        {
            base.Hide(aDuration, aEndDelay);
        }

        public void HasPrices(bool aEnable)
        {
            _HasPrices = aEnable;
            SetButtonState(_HasPrices, "PriceButton");
        }
    }
}
