/*
 * Drives login, the session list and user assignment against a seed with two sessions. Each test
 * starts the app either without a token, to land on the login view, or with a saved one through
 * StartAs, then checks the settings file and the proxy's user as well as the views. What a user
 * may assign depends on who is signed in, so tests restart as a second user partway through.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lorneren.ReviewTool;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.View.Components;
using Lorneren.ReviewTool.View.Mediators;
using Lorneren.Tests.Support;
using UnityEngine.UI;
using Xunit;
using static Lorneren.Tests.Support.ReviewDriver;

namespace Lorneren.Tests
{
    /// <summary>
    /// ReviewTool started as the player starts it, against the review API stand-in (node stubs/review-api/server.js
    /// on port 3001, fresh from its seed for each test), driven through its views as a user would.
    /// </summary>
    public sealed class ReviewToolTests : ReviewToolTest
    {
        public ReviewToolTests() : base("seed.json") { }

        [Fact]
        public void StartChecksTheSavedToken()
        {
            // Without a saved token the app lands on login and shows no session list.
            Start(_Data);
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
            Assert.Null(Shown<SessionListViewComponent>());

            StartAs(_Data, "tok-u1", 2);
            Assert.Equal("Mia Manager", Shown<TopMenuViewComponent>().userName.text);

            // A token the server does not accept: start must show an error, stay at login and
            // clear the saved token.
            SaveToken(_Data, "tok-stale");
            Start(_Data);
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<DialogViewComponent>() != null);
            Assert.Equal("ERROR", Shown<DialogViewComponent>().title.text);
            // The settings file keeps the key with an empty value.
            Assert.Contains("\"accessToken\":\"\"", File.ReadAllText(Settings(_Data)));
            Assert.Null(Proxy<ReviewManagementProxy>(ReviewManagementProxy.NAME).GetUser());
        }

        [Fact]
        public void LogsInThroughTheForm()
        {
            Start(_Data);
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
            // A wrong password is answered with 401, which appears in the error dialog's body.
            LogIn("mia@review.test", "wrong");
            Engine.RunUntil(() => Shown<DialogViewComponent>() != null);
            var theDialog = Shown<DialogViewComponent>();
            Assert.Equal("ERROR", theDialog.title.text);
            Assert.Contains("401", theDialog.body.text);
            // Closing the dialog leaves the app at login.
            Click(theDialog.btn1);
            Assert.Null(Shown<DialogViewComponent>());
            Assert.Equal(ApplicationState.Login, State);

            LogIn("mia@review.test", "manager1");
            Engine.RunUntil(() => State == ApplicationState.SessionList && Rows().Count == 2);
            // The token the server issued for the user is written to settings.
            Assert.Contains("\"accessToken\":\"tok-u1-", File.ReadAllText(Settings(_Data)));
        }

        [Fact]
        public void ListsTheSessionsAndUsers()
        {
            StartAs(_Data, "tok-u1", 2);
            var theRows = ListWithUsers();
            // Newest first.
            Assert.Equal(new[] { "X-ADV accessories", "Africa Twin red" }, theRows.Select(r => r.title.text));
            Assert.Equal("Abe Approver", theRows[0].approver.text);
            // An unassigned approver is shown in bold rich text.
            Assert.Equal("<b>Not assigned</b>", theRows[1].approver.text);
            Assert.Equal("Ari Artist", theRows[1].artist.text);
            // Reviewed items over all items: none of Africa Twin red's two items are reviewed yet.
            Assert.Equal("0/2", theRows[1].reviewedItems.text);
            Assert.Equal("1/1", theRows[0].reviewedItems.text);

            Click(theRows[1].approver.GetComponent<Button>());
            var theDialog = Shown<DialogViewComponent>();
            // The approver dropdown offers a single user.
            Assert.Equal(new[] { "Abe Approver" }, theDialog.dropdown.options.Select(o => o.text));
        }

        [Fact]
        public void AssignsAnApproverAndAReviewer()
        {
            StartAs(_Data, "tok-u1", 2);
            ListWithUsers();
            // The manager cannot pick the reviewer of this session.
            Assert.False(Row("Africa Twin red").reviewer.GetComponent<Button>().interactable);
            Click(Row("Africa Twin red").approver.GetComponent<Button>());
            Assert.Equal("Select approver", Shown<DialogViewComponent>().title.text);
            // btn1 takes the dropdown's default, its only option.
            Click(Shown<DialogViewComponent>().btn1);
            // The list reloads, so the row is looked up afresh on each poll.
            Engine.RunUntil(() => Rows().Count == 2 && Row("Africa Twin red").approver.text == "Abe Approver");

            // The approver picks the reviewer.
            StartAs(_Data, "tok-u2", 2);
            ListWithUsers();
            Click(Row("Africa Twin red").reviewer.GetComponent<Button>());
            var theDialog = Shown<DialogViewComponent>();
            Assert.Equal(new[] { "Rita Reviewer", "Rob Reviewer" }, theDialog.dropdown.options.Select(o => o.text));
            // Index 1 picks the second reviewer in the list.
            theDialog.dropdown.value = 1;
            Click(theDialog.btn1);
            Engine.RunUntil(() => Rows().Count == 2 && Row("Africa Twin red").reviewer.text == "Rob Reviewer");
            Assert.Null(Shown<DialogViewComponent>());
        }

        [Fact]
        public void LogsOut()
        {
            StartAs(_Data, "tok-u1", 2);
            Click(Shown<TopMenuViewComponent>().logoutButton);
            Click(Shown<DialogViewComponent>().btn1);
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
            Assert.Null(Proxy<ReviewManagementProxy>(ReviewManagementProxy.NAME).GetUser());
            Assert.Contains("\"accessToken\":\"\"", File.ReadAllText(Settings(_Data)));

            // A fresh start after logout stays at login, because the token was cleared.
            Start(_Data);
            Engine.RunUntil(() => State == ApplicationState.Login && Shown<LoginViewComponent>() != null);
        }

        // The rows come with the (blocking) sessions call, the users a few frames later: a user's click waits for both.
        static List<SessionItemComponent> ListWithUsers()
        {
            // The mediator's private users field is read through reflection; non-null means the
            // users call has answered.
            var theUsers = typeof(SessionListMediator).GetField("users", BindingFlags.Instance | BindingFlags.NonPublic);
            Engine.RunUntil(() => Rows().Count == 2 && theUsers.GetValue(ApplicationBehaviour.Instance.Facade.RetrieveMediator(SessionListMediator.NAME)) != null);
            return Rows();
        }

        static void LogIn(string aEmail, string aPassword)
        {
            var theLogin = Shown<LoginViewComponent>();
            theLogin.usernameInput.text = aEmail;
            theLogin.passwordInput.text = aPassword;
            Click(theLogin.loginButton);
        }
    }
}
