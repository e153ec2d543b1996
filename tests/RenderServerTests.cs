using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Lorneren.RenderServer.View.Components;
using Lorneren.Tests.Support;
using UnityEngine;
using Xunit;

namespace Lorneren.Tests
{
    /// <summary>
    /// The feed stand-in (stubs/feeds), the render hub stand-in (stubs/render-hub, node) and the RenderServer,
    /// each started as the README says; the hub's printed lines tell what went over the socket.
    /// </summary>
    public sealed class RenderServerRun : IDisposable
    {
        public const string GoodRequest = "{\"bikeid\":\"AT-2019-STD\",\"bikecolor\":\"R-292\",\"partid\":[\"at_topbox\",\"at_sidecases\"]}";
        public const string UnknownBike = "{\"bikeid\":\"NO-SUCH-BIKE\",\"bikecolor\":\"R-292\"}";
        public const string BadCamera = "{\"bikeid\":\"XA-2019-STD\",\"bikecolor\":\"R-380\",\"camera\":\"front\"}";
        public const string NextRequest = "{\"bikeid\":\"XA-2019-ABS\",\"bikecolor\":\"NH-436\",\"partid\":[\"xa_handguards\"],\"camera\":\"2\"}";

        readonly List<Process> _Processes = new List<Process>();
        readonly List<string> _Lines = new List<string>();
        public readonly string Data = Path.Combine(Path.GetTempPath(), "lorneren-tests", Guid.NewGuid().ToString("N"));

        public string Feeds { get; }

        public RenderServerRun() : this(GoodRequest, UnknownBike, BadCamera, NextRequest) { }

        internal RenderServerRun(params string[] aRequests)
        {
            Feeds = StartFeeds();
            Start(true, "node", new[] { Path.Combine(Repository(), "stubs", "render-hub", "hub.js"), "--timeout", "120" }.Concat(aRequests).ToArray());
            WaitLine("hub: listening", () => Thread.Sleep(20));
        }

        /// <summary>Set once the program is started in this process (the first test of the class does it).</summary>
        public bool Launched;

        public static string Repository([CallerFilePath] string aPath = "") { return Path.GetDirectoryName(Path.GetDirectoryName(aPath)); }

        // python3 -m http.server on a free port over stubs/feeds; gives its root URL once it answers.
        string StartFeeds()
        {
            var theProbe = new TcpListener(IPAddress.Loopback, 0);
            theProbe.Start();
            int thePort = ((IPEndPoint) theProbe.LocalEndpoint).Port;
            theProbe.Stop();
            Start(false, "python3", "-m", "http.server", thePort.ToString(), "--bind", "127.0.0.1", "--directory", Path.Combine(Repository(), "stubs", "feeds"));
            var theClock = Stopwatch.StartNew();
            while (true) {
                try { using (new TcpClient("127.0.0.1", thePort)) return "http://127.0.0.1:" + thePort + "/"; }
                catch (SocketException) { Assert.True(theClock.Elapsed.TotalSeconds < 10, "the feed stand-in did not start"); Thread.Sleep(50); }
            }
        }

        /// <summary>Starts a process; with aHub its printed lines are kept for Lines and WaitLine, and its errors shown.</summary>
        public void Start(bool aHub, string aFile, params string[] aArguments)
        {
            var theInfo = new ProcessStartInfo(aFile) { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Repository() };
            foreach (var theArgument in aArguments) theInfo.ArgumentList.Add(theArgument);
            var theProcess = new Process { StartInfo = theInfo };
            theProcess.OutputDataReceived += (s, e) => { if (e.Data != null && aHub) lock (_Lines) _Lines.Add(e.Data); };
            theProcess.ErrorDataReceived += (s, e) => { if (e.Data != null && aHub) Console.Error.WriteLine("hub: " + e.Data); };
            theProcess.Start();
            theProcess.BeginOutputReadLine();
            theProcess.BeginErrorReadLine();
            _Processes.Add(theProcess);
        }

        /// <summary>The printed lines that start with aStart, in order.</summary>
        public string[] Lines(string aStart) { lock (_Lines) return _Lines.Where(l => l.StartsWith(aStart)).ToArray(); }

        /// <summary>Runs aStep (a player loop frame) until a line starting with aStart is printed; gives that line.</summary>
        public string WaitLine(string aStart, Action aStep = null, int aCount = 1)
        {
            var theClock = Stopwatch.StartNew();
            while (Lines(aStart).Length < aCount) {
                Assert.True(theClock.Elapsed.TotalSeconds < 60, "no line '" + aStart + "' in:\n" + string.Join("\n", Lines("")));
                (aStep ?? EnginePlayer.Frame)();
                Thread.Sleep(2);
            }
            return Lines(aStart)[aCount - 1];
        }

        public void Dispose()
        {
            foreach (var theProcess in _Processes) {
                if (!theProcess.HasExited) theProcess.Kill(true);
                theProcess.WaitForExit();
            }
            EnginePlayer.Reset();
        }
    }

    /// <summary>The RenderServer started in this process as the player does, serving the hub's four requests.</summary>
    public class RenderServerTests : IClassFixture<RenderServerRun>
    {
        readonly RenderServerRun _Run;

        public RenderServerTests(RenderServerRun aRun)
        {
            _Run = aRun;
            if (aRun.Launched) return;
            // The player finds src/ upward from its binaries, else from the working folder (binaries built elsewhere).
            string theFolder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(RenderServerRun.Repository());
            aRun.Launched = Player.Program.Launch("renderserver", new Dictionary<string, string> { { "--feeds", aRun.Feeds }, { "--data", aRun.Data } });
            Directory.SetCurrentDirectory(theFolder);
        }

        static IEnumerable<GameObject> Children(GameObject aParent)
        {
            return Enumerable.Range(0, aParent.transform.childCount).Select(i => aParent.transform.GetChild(i).gameObject);
        }

        static string AnsweredPath(string aLine)
        {
            return aLine.Substring(aLine.IndexOf("-> \"") + 4).TrimEnd('"');
        }

        [Fact]
        public void ReportsReadyAfterCachingEveryModel()
        {
            // Ready comes once every model is cached (whether a "not ready" came first depends on timing).
            _Run.WaitLine("serverReady true");
            var theCached = UnityEngine.Object.FindObjectOfType<ModelRenderController>().GetCachedBundleNames();
            Assert.Equal(new[] { "africatwin", "xadventure", "fireblade" }, theCached);
            Assert.Equal(theCached, Children(GameObject.Find("BikeModelPrefab")).Select(o => o.name));
        }

        [Fact]
        public void RendersARequestToAJpegFileOfTheRequestedSize()
        {
            string thePath = AnsweredPath(_Run.WaitLine("requestRender 1 "));
            Assert.StartsWith(_Run.Data, thePath);
            Assert.EndsWith(".jpg", thePath);
            byte[] theBytes = File.ReadAllBytes(thePath);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, theBytes.Take(3));
            var theImage = StbImageSharp.ImageInfo.FromStream(new MemoryStream(theBytes)).Value;
            Assert.Equal((1280, 720), (theImage.Width, theImage.Height));
            // Shown were the requested bike's parts of the requested colour and the requested accessories.
            var theBike = Children(GameObject.Find("BikeModelPrefab")).Single(o => o.name == "africatwin");
            Assert.Equal(new[] { "AT_Body_R-292", "AT_Frame", "AT_Sidecases", "AT_Topbox" },
                Children(theBike).Where(o => o.activeSelf).Select(o => o.name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void AnswersAnUnknownBikeAndAnUnreadableCameraWithErrorsAndRendersTheNextRequest()
        {
            Assert.Equal("requestRender 2 " + RenderServerRun.UnknownBike + " -> null", _Run.WaitLine("requestRender 2 "));
            Assert.Equal("requestRender 3 " + RenderServerRun.BadCamera + " -> null", _Run.WaitLine("requestRender 3 "));
            Assert.Equal(new[] { "errorRequest \"Unable to render request: Bike data is unknown\"", "errorRequest \"Unable to render request: Camera data is unknown\"" },
                _Run.Lines("errorRequest"));
            Assert.True(File.Exists(AnsweredPath(_Run.WaitLine("requestRender 4 "))));
        }

        [Fact]
        public void ClosesTheSocketOnShutdown()
        {
            _Run.WaitLine("hub: all answered");
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Lorneren.RenderServer.ApplicationBehaviour>().gameObject);
            Assert.Equal("disconnect \"client namespace disconnect\"", _Run.WaitLine("disconnect"));
        }
    }

    /// <summary>The README's command: the player as its own process, with a process index on its command line.</summary>
    public class RenderServerProcessTests
    {
        [Fact]
        public void AnswersStatusAndProcessIndex()
        {
            using (var theRun = new RenderServerRun(Array.Empty<string>())) {
                theRun.Start(false, "dotnet", typeof(Player.Program).Assembly.Location, "renderserver", "--feeds", theRun.Feeds, "--data", theRun.Data, "--frames", "900", "-processIndex", "3");
                Action theWait = () => Thread.Sleep(20);
                Assert.Equal("requestProcessIndex -> 3", theRun.WaitLine("requestProcessIndex", theWait));
                Assert.Equal("requestStatus -> false", theRun.WaitLine("requestStatus", theWait));
                theRun.WaitLine("serverReady true", theWait);
                Assert.Equal("requestStatus -> true", theRun.WaitLine("requestStatus", theWait, 2));
            }
        }
    }
}
