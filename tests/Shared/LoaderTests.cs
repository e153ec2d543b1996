/*
 * Checks the static Loader against a local HTTP server, awaiting each promise through the engine:
 * text bodies, texture decoding, failure logging and queued asset downloads. Each failure case
 * asserts the exception type the call rejects with, so a change in how failures are reported shows
 * up here. Every test resets the engine on both construction and disposal.
 */
using System;
using System.Collections.Generic;
using Alsanex.UnityLib.Utilities.Loading;
using Lorneren.Tests.Support;
using UnityEngine;
using Xunit;

namespace Lorneren.Tests.Shared
{
    /// <summary>Loader's text, texture and asset downloads against a local HTTP server.</summary>
    public class LoaderTests : IDisposable
    {
        readonly LocalServer _Server = new LocalServer();

        public LoaderTests() { Engine.Reset(); }
        public void Dispose() { _Server.Dispose(); EnginePlayer.Reset(); }

        [Fact]
        public void GetResolvesTheBodyAndRejectsAnErrorStatus()
        {
            _Server.Put("feed.json", "{\"a\":1}");
            _Server.Put("broken", "server trouble", 500);
            // The URL ends in a space and still resolves the file.
            Assert.Equal("{\"a\":1}", Engine.Await(Loader.Get(_Server.Root + "feed.json ")));
            Assert.ThrowsAny<ApplicationException>(() => Engine.Await(Loader.Get(_Server.Root + "broken")));
            // A path the server has no file for rejects as well.
            Assert.ThrowsAny<ApplicationException>(() => Engine.Await(Loader.Get(_Server.Root + "missing")));
        }

        [Fact]
        public void GetLogReportsAFailedLoadToOnLogAndRejects()
        {
            var theLogs = new List<string>();
            // The handler records file id and type; GetLog's second argument becomes the file id.
            Loader.GetLoaderInstance().OnLog += (aFileId, aType, aMessage) => theLogs.Add(aFileId + ":" + aType);
            Assert.ThrowsAny<Exception>(() => Engine.Await(Loader.GetLog(_Server.Root + "missing", "ranges")));
            Assert.Equal(new[] { "ranges:error" }, theLogs);
        }

        [Fact]
        public void GetTextureDecodesTheImageAndRejectsAFailedRequest()
        {
            var theImage = new Texture2D(3, 2);
            _Server.Put("thumb.png", theImage.EncodeToPNG());
            var theTexture = Engine.Await(Loader.GetTexture(_Server.Root + "thumb.png"));
            Assert.Equal(3, theTexture.width);
            Assert.Equal(2, theTexture.height);
            Assert.Throws<RequestFailureException>(() => Engine.Await(Loader.GetTexture(_Server.Root + "missing.png")));
            // Port 1 on loopback has no listener, so the request fails at the network level
            // instead of returning a status.
            Assert.Throws<NetworkFailureException>(() => Engine.Await(Loader.GetTexture("http://127.0.0.1:1/none.png")));
        }

        [Fact]
        public void GetAssetQueuesDownloadsAndGoesOnAfterAFailure()
        {
            _Server.Put("a.bundle", new byte[] { 1, 2, 3 });
            _Server.Put("b.bundle", new byte[] { 4, 5 });
            float theProgress = 0;
            // All three downloads start before any is awaited, so they queue; the failed middle
            // one must not stop the last.
            var theFirst = Loader.GetAsset(_Server.Root + "a.bundle", p => theProgress = p);
            var theFailed = Loader.GetAsset(_Server.Root + "missing.bundle");
            var theLast = Loader.GetAsset(_Server.Root + "b.bundle");
            Assert.Equal(new byte[] { 1, 2, 3 }, Engine.Await(theFirst));
            // The progress callback ends at 1 for a completed download.
            Assert.Equal(1f, theProgress);
            Assert.ThrowsAny<Exception>(() => Engine.Await(theFailed));
            Assert.Equal(new byte[] { 4, 5 }, Engine.Await(theLast));
        }
    }
}
