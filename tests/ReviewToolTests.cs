using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Lorneren.ReviewTool;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.View.Components;
using Lorneren.ReviewTool.View.Mediators;
using Lorneren.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorneren.Tests
{
    /// <summary>
    /// ReviewTool started as the player starts it, against the review API stand-in (node stubs/review-api/server.js
    /// on port 3001, fresh from its seed for each test), driven through its views as a user would.
    /// </summary>
    public sealed class ReviewToolTests : IDisposable
    {
        readonly Process _Api;
        readonly string _Data;

        public ReviewToolTests()
        {
            _Data = Engine.Reset();
            _Api = Process.Start(new ProcessStartInfo("node", Path.Combine(Repository(), "stubs", "review-api", "server.js"))
                { RedirectStandardOutput = true, RedirectStandardError = true });
            var theListening = new ManualResetEventSlim();
            _Api.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("listening")) theListening.Set(); };
            _Api.BeginOutputReadLine();
            var theErrors = new StringBuilder();
            _Api.ErrorDataReceived += (s, e) => theErrors.AppendLine(e.Data);
            _Api.BeginErrorReadLine();
            var theClock = Stopwatch.StartNew();
            while (!theListening.Wait(50) && !_Api.HasExited && theClock.Elapsed.TotalSeconds < 10) { }
            if (theListening.IsSet) return;
            if (!_Api.HasExited) _Api.Kill();
            _Api.WaitForExit();
            Assert.Fail("the review API stand-in did not start (is port 3001 taken?) " + theErrors);
        }

        public void Dispose()
        {
            EnginePlayer.Reset();
            _Api.Kill();
            _Api.WaitForExit();
        }

        [Fact]
        public void StartChecksTheSavedToken()
        {
            Start();
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
            Assert.Null(Shown<SessionListViewComponent>());

            SaveToken("tok-u1");
            Start();
            Engine.RunUntil(() => State == ApplicationState.SessionList && Rows().Count == 2);
            Assert.Equal("Mia Manager", Shown<TopMenuViewComponent>().userName.text);

            SaveToken("tok-stale");
            Start();
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<DialogViewComponent>() != null);
            Assert.Equal("ERROR", Shown<DialogViewComponent>().title.text);
            Assert.Contains("\"accessToken\":\"\"", File.ReadAllText(Settings));
        }

        [Fact]
        public void LogsInThroughTheForm()
        {
            Start();
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
            LogIn("mia@review.test", "wrong");
            Engine.RunUntil(() => Shown<DialogViewComponent>() != null);
            var theDialog = Shown<DialogViewComponent>();
            Assert.Equal("ERROR", theDialog.title.text);
            Assert.Contains("401", theDialog.body.text);
            Click(theDialog.btn1);
            Assert.Null(Shown<DialogViewComponent>());
            Assert.Equal(ApplicationState.Login, State);

            LogIn("mia@review.test", "manager1");
            Engine.RunUntil(() => State == ApplicationState.SessionList && Rows().Count == 2);
            Assert.Contains("\"accessToken\":\"tok-u1-", File.ReadAllText(Settings));
        }

        [Fact]
        public void ListsTheSessionsAndUsers()
        {
            SaveToken("tok-u1");
            Start();
            var theRows = ListWithUsers();
            // Newest first.
            Assert.Equal(new[] { "X-ADV accessories", "Africa Twin red" }, theRows.Select(r => r.title.text));
            Assert.Equal("Abe Approver", theRows[0].approver.text);
            Assert.Equal("<b>Not assigned</b>", theRows[1].approver.text);
            Assert.Equal("Ari Artist", theRows[1].artist.text);
            Assert.Equal("0/2", theRows[1].reviewedItems.text);
            Assert.Equal("1/1", theRows[0].reviewedItems.text);

            Click(theRows[1].approver.GetComponent<Button>());
            var theDialog = Shown<DialogViewComponent>();
            Assert.Equal(new[] { "Abe Approver" }, theDialog.dropdown.options.Select(o => o.text));
        }

        [Fact]
        public void AssignsAnApproverAndAReviewer()
        {
            SaveToken("tok-u1");
            Start();
            ListWithUsers();
            Assert.False(Row("Africa Twin red").reviewer.GetComponent<Button>().interactable);
            Click(Row("Africa Twin red").approver.GetComponent<Button>());
            Assert.Equal("Select approver", Shown<DialogViewComponent>().title.text);
            Click(Shown<DialogViewComponent>().btn1);
            Engine.RunUntil(() => Rows().Count == 2 && Row("Africa Twin red").approver.text == "Abe Approver");

            // The approver picks the reviewer.
            SaveToken("tok-u2");
            Start();
            ListWithUsers();
            Click(Row("Africa Twin red").reviewer.GetComponent<Button>());
            var theDialog = Shown<DialogViewComponent>();
            Assert.Equal(new[] { "Rita Reviewer", "Rob Reviewer" }, theDialog.dropdown.options.Select(o => o.text));
            theDialog.dropdown.value = 1;
            Click(theDialog.btn1);
            Engine.RunUntil(() => Rows().Count == 2 && Row("Africa Twin red").reviewer.text == "Rob Reviewer");
            Assert.Null(Shown<DialogViewComponent>());
        }

        [Fact]
        public void LogsOut()
        {
            SaveToken("tok-u1");
            Start();
            Engine.RunUntil(() => Rows().Count == 2);
            Click(Shown<TopMenuViewComponent>().logoutButton);
            Click(Shown<DialogViewComponent>().btn1);
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
            Assert.Null(Proxy<ReviewManagementProxy>(ReviewManagementProxy.NAME).GetUser());
            Assert.Contains("\"accessToken\":\"\"", File.ReadAllText(Settings));

            Start();
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
        }

        static string Repository([CallerFilePath] string aThisFile = "") { return Path.GetDirectoryName(Path.GetDirectoryName(aThisFile)); }

        string Settings => Path.Combine(_Data, "configs", "settings.json");

        void SaveToken(string aToken)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Settings));
            File.WriteAllText(Settings, "{\"_id\":\"\",\"accessToken\":\"" + aToken + "\"}");
        }

        void Start()
        {
            Assert.True(Player.Program.Launch("reviewtool", new Dictionary<string, string> { { "--data", _Data } }));
            EnginePlayer.RealTime = false;
        }

        // None until the behaviour's Start has made the facade.
        static ApplicationState State => Proxy<ApplicationProxy>(ApplicationProxy.NAME)?.State ?? ApplicationState.None;

        static T Proxy<T>(string aName) where T : class { return ApplicationBehaviour.Instance.Facade?.RetrieveProxy(aName) as T; }

        // The rows come with the (blocking) sessions call, the users a few frames later: a user's click waits for both.
        static List<SessionItemComponent> ListWithUsers()
        {
            var theUsers = typeof(SessionListMediator).GetField("users", BindingFlags.Instance | BindingFlags.NonPublic);
            Engine.RunUntil(() => Rows().Count == 2 && theUsers.GetValue(ApplicationBehaviour.Instance.Facade.RetrieveMediator(SessionListMediator.NAME)) != null);
            return Rows();
        }

        static T Shown<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

        static List<SessionItemComponent> Rows()
        {
            var theList = Shown<SessionListViewComponent>();
            return theList == null ? new List<SessionItemComponent>() : theList.itemsContainer.GetComponentsInChildren<SessionItemComponent>().ToList();
        }

        static SessionItemComponent Row(string aTitle) { return Rows().Single(r => r.title.text == aTitle); }

        static void LogIn(string aEmail, string aPassword)
        {
            var theLogin = Shown<LoginViewComponent>();
            theLogin.usernameInput.text = aEmail;
            theLogin.passwordInput.text = aPassword;
            Click(theLogin.loginButton);
        }

        // A click reaches only a button that is shown and interactable.
        static void Click(Button aButton)
        {
            Assert.True(aButton.gameObject.activeInHierarchy && aButton.interactable, aButton.name + " is not clickable");
            aButton.onClick.Invoke();
        }
    }
}
