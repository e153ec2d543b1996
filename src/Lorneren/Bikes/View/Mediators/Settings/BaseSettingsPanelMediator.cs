/*
 * Shared base for settings-panel mediators: once registered it caches the current market from the
 * localization proxy, and it builds a country list from the proxy's regions in which each item
 * carries the region locale as its data.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Bikes.View.Components.Settings;
using PureMVC.Patterns;

namespace Lorneren.Bikes.View.Mediators.Settings
{
    public class BaseSettingsPanelMediator : BaseMediator
    {
        protected string _SelectedMarket;

        protected List<ListItem<string>> GetCountryListItems()
        {
            List<ListItem<string>> tItems = new List<ListItem<string>>();

            foreach (RegionVO tRegionVO in TheLocalizationProxy.Regions)
            {
                // One item per region, in the proxy's order; the label uses AppName and falls back
                // to Name when AppName is null or empty.
                tItems.Add(new ListItem<string>() { Data = tRegionVO.Locale, Label = !string.IsNullOrEmpty(tRegionVO.AppName) ? tRegionVO.AppName : tRegionVO.Name });
            }

            return tItems;
        }

        public BaseSettingsPanelMediator(string aName, object aViewComponent) : base(aName, aViewComponent) { }

        public override void OnRegister()
        {
            base.OnRegister();

            if (TheLocalizationProxy != null)   
            {
                // Left null when no localization proxy is available at registration.
                _SelectedMarket = TheLocalizationProxy.Market;
            }
        }
    }
}
