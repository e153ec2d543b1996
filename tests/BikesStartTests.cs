using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lorneren.Bikes;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.View.Enums;
using Lorneren.Tests.Support;
using UnityEngine;
using Xunit;

namespace Lorneren.Tests
{
    /// <summary>
    /// Bikes starts as the player starts it (a temp --data folder, --skip-onboarding), against the feed stand-in:
    /// stubs/feeds served by python's http.server on a free port.
    /// </summary>
    public class BikesStartTests : IDisposable
    {
        readonly Process _Server;
        readonly string _Feeds;
        readonly string _Data = Path.Combine(Path.GetTempPath(), "bikes-start-" + Guid.NewGuid().ToString("N"));

        public BikesStartTests()
        {
            var theListener = new TcpListener(IPAddress.Loopback, 0);
            theListener.Start();
            int thePort = ((IPEndPoint)theListener.LocalEndpoint).Port;
            theListener.Stop();
            _Feeds = "http://127.0.0.1:" + thePort + "/";
            var theFolder = Path.Combine(Player.Program.SourceRoot(), "stubs", "feeds");
            _Server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + thePort + " --bind 127.0.0.1 --directory \"" + theFolder + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            _Server.BeginOutputReadLine();
            _Server.BeginErrorReadLine();
            for (var theClock = Stopwatch.StartNew(); ; Thread.Sleep(50)) {
                try {
                    using (new TcpClient("127.0.0.1", thePort)) break;
                } catch (SocketException) when (theClock.Elapsed.TotalSeconds < 10) { }
            }
        }

        public void Dispose()
        {
            EnginePlayer.Reset();
            _Server.Kill();
            _Server.WaitForExit();
            Directory.Delete(_Data, true);
        }

        [Fact]
        public void BikesStartReachesTheRangeMenuWithTheSampleBikes()
        {
            Start();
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
            Start();
            // As the country settings set it: the data reloads for the market, without starting over.
            Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market = "de";
            Engine.RunUntil(() => Proxy<ProductDataProxy>(ProductDataProxy.NAME).BikeCategories.Values.Any(c => c.Name == "Abenteuer")
                && Proxy<BikeProxy>(BikeProxy.NAME).Models.Count == 3, 30);
            Assert.Equal(ApplicationState.RangeMenu, State);

            Start();
            Assert.Equal("de", Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market);
            Assert.Equal("Abenteuer", Proxy<LocalizationProxy>(LocalizationProxy.NAME).GetText("APP_RANGE_ADVENTURE"));
            Assert.Equal(3, Proxy<BikeProxy>(BikeProxy.NAME).Models.Count);
        }

        void Start()
        {
            Player.Program.Launch("bikes", new Dictionary<string, string> { ["--data"] = _Data, ["--feeds"] = _Feeds, ["--skip-onboarding"] = "" });
            EnginePlayer.RealTime = false;
            Engine.RunUntil(() => State == ApplicationState.RangeMenu, 30);
        }

        static ApplicationState State
        {
            get { return ApplicationBehaviour.Instance.Facade == null ? ApplicationState.None : Proxy<ApplicationProxy>(ApplicationProxy.NAME).State; }
        }

        static T Proxy<T>(string aName) { return (T)ApplicationBehaviour.Instance.Facade.RetrieveProxy(aName); }
    }
}
