using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lorneren.Bikes;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Lorneren.Tests.Support
{
    /// <summary>
    /// Bikes as the player starts it (a temp --data folder, --skip-onboarding) against the feed stand-in: a feed
    /// folder (stubs/feeds, or a copy a test changes) served by python's http.server on a free port.
    /// Use it as a class fixture; Start() launches the program afresh and runs it to the range menu.
    /// </summary>
    public class BikesApp : IDisposable
    {
        Process _Server;
        public string Feeds { get; private set; }
        public string FeedFolder { get; private set; }
        public readonly string Data = Path.Combine(Path.GetTempPath(), "bikes-" + Guid.NewGuid().ToString("N"));

        /// <summary>Serves stubs/feeds, or the feed folder given (e.g. a CopyOfFeeds() a test changes).</summary>
        public BikesApp(string aFeedFolder = null)
        {
            FeedFolder = aFeedFolder ?? Path.Combine(Player.Program.SourceRoot(), "stubs", "feeds");
            int thePort = FreePort();
            Feeds = "http://127.0.0.1:" + thePort + "/";
            _Server = Process.Start(new ProcessStartInfo("python3") { ArgumentList = { "-m", "http.server", thePort.ToString(), "--bind", "127.0.0.1", "--directory", FeedFolder },
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            _Server.BeginOutputReadLine();
            _Server.BeginErrorReadLine();
            for (var theClock = Stopwatch.StartNew(); ; Thread.Sleep(50)) {
                try {
                    using (new TcpClient("127.0.0.1", thePort)) break;
                } catch (SocketException) when (theClock.Elapsed.TotalSeconds < 10) { }
            }
        }

        // The feed data's image and video URLs name port 8642 (stubs/feeds/README.md): taken when free, else any free port.
        static int FreePort()
        {
            foreach (var thePort in new[] { 8642, 0 }) {
                try {
                    var theListener = new TcpListener(IPAddress.Loopback, thePort);
                    theListener.Start();
                    int theFree = ((IPEndPoint)theListener.LocalEndpoint).Port;
                    theListener.Stop();
                    return theFree;
                } catch (SocketException) { }
            }
            throw new InvalidOperationException("no free port");
        }

        /// <summary>A copy of stubs/feeds in a temp folder, for a test that changes the server's files.</summary>
        public static string CopyOfFeeds()
        {
            var theSource = Path.Combine(Player.Program.SourceRoot(), "stubs", "feeds");
            var theCopy = Path.Combine(Path.GetTempPath(), "bikes-feeds-" + Guid.NewGuid().ToString("N"));
            foreach (var theFile in Directory.GetFiles(theSource, "*", SearchOption.AllDirectories)) {
                var theTarget = Path.Combine(theCopy, Path.GetRelativePath(theSource, theFile));
                Directory.CreateDirectory(Path.GetDirectoryName(theTarget));
                File.Copy(theFile, theTarget);
            }
            return theCopy;
        }

        /// <summary>
        /// Launches Bikes afresh and runs it to the state given (the range menu by default): on the data folder given, else
        /// on Data (downloads and saved bikes stay); with --skip-onboarding unless told not to.
        /// </summary>
        public void Start(string aData = null, ApplicationState aState = ApplicationState.RangeMenu, bool aSkipOnBoarding = true)
        {
            var theOptions = new Dictionary<string, string> { ["--data"] = aData ?? Data, ["--feeds"] = Feeds };
            if (aSkipOnBoarding) theOptions["--skip-onboarding"] = "";
            Player.Program.Launch("bikes", theOptions);
            EnginePlayer.RealTime = false;
            Engine.RunUntil(() => State == aState, 30);
        }

        public void Dispose()
        {
            EnginePlayer.Reset();
            _Server.Kill();
            _Server.WaitForExit();
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            if (Path.GetFileName(FeedFolder).StartsWith("bikes-feeds-")) Directory.Delete(FeedFolder, true);
        }

        public static IFacade Facade { get { return ApplicationBehaviour.Instance.Facade; } }

        public static ApplicationState State
        {
            get { return ApplicationBehaviour.Instance == null || ApplicationBehaviour.Instance.Facade == null ? ApplicationState.None : Proxy<ApplicationProxy>(ApplicationProxy.NAME).State; }
        }

        public static T Proxy<T>(string aName) { return (T)Facade.RetrieveProxy(aName); }

        public static void Send(string aName, object aBody = null) { Facade.SendNotification(aName, aBody); }

        /// <summary>Sends SetApplicationState, as the views do, and runs until the state is reached.</summary>
        public static void GoTo(ApplicationState aState)
        {
            Send("SetApplicationState", aState);
            Engine.RunUntil(() => State == aState);
        }

        /// <summary>Runs a number of frames.</summary>
        public static void Frames(int aCount) { for (int i = 0; i < aCount; i++) EnginePlayer.Frame(); }

        /// <summary>The scene's (active) view of that type.</summary>
        public static T View<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        /// <summary>A view as its mediator holds it, shown or not.</summary>
        public static T Mediated<T>(string aMediator) { return (T)Facade.RetrieveMediator(aMediator).ViewComponent; }

        public static BikeConfiguration.Model Model(string aName) { return Proxy<BikeProxy>(BikeProxy.NAME).Models.Single(m => m.Name == aName); }

        /// <summary>Runs until Explore shows the bike of that name, then 30 frames more.</summary>
        public static void UntilExplored(string aBike)
        {
            Engine.RunUntil(() => State == ApplicationState.Explore && Object.FindObjectOfType<ModelController>().BikeInstance?.name == aBike);
            Frames(30);
        }

        /// <summary>The device turned: the screen's width and height swapped, then 5 frames.</summary>
        public static void Turn()
        {
            int theWidth = Screen.width;
            Screen.width = Screen.height;
            Screen.height = theWidth;
            Frames(5);
        }

        /// <summary>Records the notifications of the given names sent from now on (name, body), through a mediator.</summary>
        public static List<KeyValuePair<string, object>> Listen(params string[] aNames)
        {
            var theSeen = new List<KeyValuePair<string, object>>();
            Facade.RegisterMediator(new Listener("TestListener-" + Guid.NewGuid().ToString("N"), aNames, theSeen));
            return theSeen;
        }

        class Listener : PureMVC.Patterns.Mediator
        {
            readonly string[] _Names;
            readonly List<KeyValuePair<string, object>> _Seen;
            public Listener(string aName, string[] aNames, List<KeyValuePair<string, object>> aSeen) : base(aName) { _Names = aNames; _Seen = aSeen; }
            public override IEnumerable<string> ListNotificationInterests { get { return _Names; } }
            public override void HandleNotification(INotification aNote) { _Seen.Add(new KeyValuePair<string, object>(aNote.Name, aNote.Body)); }
        }
    }
}
