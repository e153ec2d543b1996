/*
 * Runs JSONProxy inside its own facade against a local HTTP server, awaiting its GetJSON promises
 * through the test engine. One test loads a feed, then expires the cache so later loads go to the
 * server, and checks that a failed or broken answer yields the stored copy. The other checks that
 * a failure with nothing stored rejects. Dispose tears down the facade, the server and the engine
 * in that order.
 */
using System;
using System.Collections;
using Lorneren.Core;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Tests.Support;
using PureMVC.Patterns;
using UnityEngine;
using Xunit;

namespace Lorneren.Tests.Shared
{
    /// <summary>JSONProxy's feed load, its cached copy, and the fall back to that copy.</summary>
    public class JSONProxyTests : IDisposable
    {
        readonly LocalServer _Server = new LocalServer();
        readonly Facade _Facade;
        readonly JSONProxy _Proxy = new JSONProxy();

        public JSONProxyTests()
        {
            Engine.Reset();
            new GameObject("Application").AddComponent<CoreBehaviour>();
            _Facade = new Facade("JSONProxyTests");
            _Facade.RegisterProxy(_Proxy);
        }

        public void Dispose() { _Facade.Dispose(); _Server.Dispose(); EnginePlayer.Reset(); }

        [Fact]
        public void LoadsAFeedAndFallsBackToTheCachedCopyWhenTheServerFails()
        {
            string theUrl = _Server.Root + "Data/1/ranges/index.JSON";
            _Server.Put("Data/1/ranges/index.JSON", "{\"ranges\": [{\"id\": \"adv\", \"order\": 2}]}");
            Hashtable theFeed = Engine.Await(_Proxy.GetJSON(theUrl, true, "ranges"));
            // JSON numbers come back as floats, so 2 is compared as 2f.
            Assert.Equal(2f, ((Hashtable) ((ArrayList) theFeed["ranges"])[0])["order"]);

            // An expired copy is fetched again; a failed fetch, an error status with a body and a broken body give the stored copy.
            _Proxy.SetCachedFilesExpireTime(0);
            _Server.Put("Data/1/ranges/index.JSON", "", 500);
            Assert.Equal("adv", ((Hashtable) ((ArrayList) Engine.Await(_Proxy.GetJSON(theUrl, true, "ranges"))["ranges"])[0])["id"]);
            _Server.Put("Data/1/ranges/index.JSON", "{\"ranges\": []}", 500);
            Assert.Equal("adv", ((Hashtable) ((ArrayList) Engine.Await(_Proxy.GetJSON(theUrl, true, "ranges"))["ranges"])[0])["id"]);
            _Server.Put("Data/1/ranges/index.JSON", "{not json");
            Assert.Equal("adv", ((Hashtable) ((ArrayList) Engine.Await(_Proxy.GetJSON(theUrl, true, "ranges"))["ranges"])[0])["id"]);
        }

        [Fact]
        public void RejectsWhenTheServerFailsAndNoCopyIsStored()
        {
            _Server.Put("Data/1/markets/index.JSON", "", 500);
            // The markets feed was never loaded, so no copy exists to fall back to.
            Assert.ThrowsAny<Exception>(() => Engine.Await(_Proxy.GetJSON(_Server.Root + "Data/1/markets/index.JSON", true, "markets")));
        }
    }
}
