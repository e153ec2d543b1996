using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Lorneren.ReviewTool;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.View.Components;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorneren.Tests.Support
{
    /// <summary>The review API stand-in (node stubs/review-api/server.js on port 3001), fresh from a seed file.</summary>
    public sealed class ReviewApi : IDisposable
    {
        readonly Process _Process;
        readonly StringBuilder _Log = new StringBuilder();

        public ReviewApi(string aSeed)
        {
            var theFolder = Path.Combine(Repository(), "stubs", "review-api");
            _Process = Process.Start(new ProcessStartInfo("node") { ArgumentList = { Path.Combine(theFolder, "server.js"), "--seed", Path.Combine(theFolder, aSeed) },
                RedirectStandardOutput = true, RedirectStandardError = true });
            var theListening = new ManualResetEventSlim();
            _Process.OutputDataReceived += (s, e) => { if (e.Data == null) return; lock (_Log) _Log.AppendLine(e.Data); if (e.Data.Contains("listening")) theListening.Set(); };
            _Process.ErrorDataReceived += (s, e) => { lock (_Log) _Log.AppendLine(e.Data); };
            _Process.BeginOutputReadLine();
            _Process.BeginErrorReadLine();
            var theClock = Stopwatch.StartNew();
            while (!theListening.Wait(50) && !_Process.HasExited && theClock.Elapsed.TotalSeconds < 10) { }
            if (theListening.IsSet) return;
            Dispose();
            Assert.Fail("the review API stand-in did not start (is port 3001 taken?) " + Log);
        }

        /// <summary>The requests served so far, one "METHOD /path code" a line.</summary>
        public string Log { get { lock (_Log) return _Log.ToString(); } }

        /// <summary>Waits (running the player loop) until the stand-in has logged serving the request.</summary>
        public void Served(string aRequest) { Engine.RunUntil(() => Log.Contains(aRequest + Environment.NewLine)); }

        public void Dispose()
        {
            if (!_Process.HasExited) _Process.Kill();
            _Process.WaitForExit();
        }

        static string Repository([CallerFilePath] string aThisFile = "") { return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(aThisFile))); }
    }

    /// <summary>A ReviewTool test: a fresh engine with a data folder of its own, and the review API stand-in fresh from the seed.</summary>
    public abstract class ReviewToolTest : IDisposable
    {
        protected readonly string _Data = Engine.Reset();
        protected readonly ReviewApi _Api;

        protected ReviewToolTest(string aSeed) { _Api = new ReviewApi(aSeed); }

        public void Dispose()
        {
            EnginePlayer.Reset();
            _Api.Dispose();
        }
    }

    /// <summary>ReviewTool started as the player starts it, and the user's view of it.</summary>
    internal static class ReviewDriver
    {
        /// <summary>The saved settings, with the access token the program starts with.</summary>
        public static string Settings(string aData) { return Path.Combine(aData, "configs", "settings.json"); }

        public static void SaveToken(string aData, string aToken)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Settings(aData)));
            File.WriteAllText(Settings(aData), "{\"_id\":\"\",\"accessToken\":\"" + aToken + "\"}");
        }

        /// <summary>Starts the program with the data folder, as the player starts it.</summary>
        public static void Start(string aData)
        {
            Assert.True(Player.Program.Launch("reviewtool", new Dictionary<string, string> { { "--data", aData } }));
            EnginePlayer.RealTime = false;
        }

        /// <summary>Starts the program logged in with the token and waits for the session list.</summary>
        public static void StartAs(string aData, string aToken, int aSessions)
        {
            SaveToken(aData, aToken);
            Start(aData);
            Engine.RunUntil(() => State == ApplicationState.SessionList && Rows().Count == aSessions);
        }

        // None until the behaviour's Start has made the facade.
        public static ApplicationState State => Proxy<ApplicationProxy>(ApplicationProxy.NAME)?.State ?? ApplicationState.None;

        public static T Proxy<T>(string aName) where T : class { return ApplicationBehaviour.Instance.Facade?.RetrieveProxy(aName) as T; }

        public static T Shown<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

        public static bool Busy => GameObject.Find("ActivityIndicator") != null;

        public static List<SessionItemComponent> Rows()
        {
            var theList = Shown<SessionListViewComponent>();
            return theList == null ? new List<SessionItemComponent>() : theList.itemsContainer.GetComponentsInChildren<SessionItemComponent>().ToList();
        }

        public static SessionItemComponent Row(string aTitle) { return Rows().Single(r => r.title.text == aTitle); }

        /// <summary>A user's moment before the next click, in which buttons finish laying out new labels.</summary>
        public static void Pause()
        {
            for (var i = 0; i < 10; i++) EnginePlayer.Frame();
        }

        // A click reaches only a button that is shown and interactable.
        public static void Click(Button aButton)
        {
            Assert.True(aButton.gameObject.activeInHierarchy && aButton.interactable, aButton.name + " is not clickable");
            aButton.onClick.Invoke();
        }
    }
}
