using System;
using System.Linq;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.View.Enums;
using Lorneren.Tests.Support;
using UnityEngine;
using Xunit;
using static Lorneren.Tests.Support.BikesApp;

namespace Lorneren.Tests
{
    /// <summary>
    /// Bikes starts as the player starts it (a temp --data folder, --skip-onboarding), against the feed stand-in:
    /// stubs/feeds served by python's http.server (a BikesApp of each test's own).
    /// </summary>
    public class BikesStartTests : IDisposable
    {
        readonly BikesApp _App = new BikesApp();

        public void Dispose() { _App.Dispose(); }

        [Fact]
        public void BikesStartReachesTheRangeMenuWithTheSampleBikes()
        {
            _App.Start();
            var theModels = Proxy<BikeProxy>(BikeProxy.NAME).Models;
            Assert.Equal(new[] { "AfricaTwin-2019", "XAdventure-2019", "FireBlade-2019" }, theModels.Select(m => m.Name));
            Assert.Equal(new[] { "africatwin", "xadventure", "fireblade" }, theModels.Select(m => m.AssetBundleName));
            Assert.Equal(new[] { "AT-2019-STD", "AT-2019-DCT" }, theModels[0].ValidVariantIds);
            Assert.Equal(BikeCategory.Scooters, theModels[1].category);
            Assert.True(PlayerPrefs.HasKey("ONBOARDING-onboarding1"));
        }

        [Fact]
        public void BikesStartUsesTheStoredMarket()
        {
            _App.Start();
            // As the country settings set it: the data reloads for the market, without starting over.
            Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market = "de-DE";
            Engine.RunUntil(() => Proxy<ProductDataProxy>(ProductDataProxy.NAME).BikeCategories.Values.Any(c => c.Name == "Abenteuer")
                && Proxy<BikeProxy>(BikeProxy.NAME).Models.Count == 3, 30);
            Assert.Equal(ApplicationState.RangeMenu, State);

            _App.Start();
            Assert.Equal("de-DE", Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market);
            Assert.Equal("Abenteuer", Proxy<LocalizationProxy>(LocalizationProxy.NAME).GetText("APP_RANGE_ADVENTURE"));
            Assert.Equal(3, Proxy<BikeProxy>(BikeProxy.NAME).Models.Count);
        }
    }
}
