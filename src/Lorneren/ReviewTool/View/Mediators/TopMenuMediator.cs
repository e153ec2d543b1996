/*
 * Drives the top menu bar: it handles the menu's clicks, shows the user's name, and toggles the
 * session list, logout and username controls according to login status and application state.
 * Logout and exit each ask for confirmation in a dialog before acting. The session list button
 * either fetches sessions again or switches to the session list state.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using Lorneren.ReviewTool.View.Components;
using Lorneren.ReviewTool.Model.VO;
using UnityEngine;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.View.Mediators
{
    public class TopMenuMediator : BaseMediator
    {
        #region Constants
        public new const string NAME = "TopMenuMediator";
        #endregion

        #region Properties
        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>(base.ListNotificationInterests)
                {
                    ApplicationNotifications.ApplicationStateChanged,
                    ApplicationNotifications.LoginStatusChanged,
                    ApplicationNotifications.UserChanged,
                };
            }
        }

        public TopMenuViewComponent View
        {
            get
            {
                return ViewComponent as TopMenuViewComponent;
            }
        }
        #endregion

        #region Cstor
        public TopMenuMediator(TopMenuViewComponent aView) : base(NAME, aView)
        {
        }
        #endregion

        #region Init
        public override void OnRegister()
        {
            if (View != null) {
                // Show runs once and then the game object is deactivated; HandleStateChanged calls
                // Show again on each state change.
                View.Show();
                View.gameObject.SetActive(false);
                View.OnMenuClick += View_OnMenuClick;
                View.OnSessionListClick += View_OnSessionListClick;
                View.OnLogoutClick += View_OnLogoutClick;
                View.OnExitClick += View_OnExitClick;
            }
        }
        #endregion

        #region Update
        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case ApplicationNotifications.LoginStatusChanged:
                    OnLoginStatusChanged((LoginState)aNotification.Body);
                    break;
                case ApplicationNotifications.UserChanged:
                    UserVO user = (UserVO)aNotification.Body;
                    // A null user clears the name by passing an empty string.
                    View.SetUserName(user != null ? user.fullName : "");
                    break;
                default:
                    // Every notification not handled above goes to the base handler.
                    base.HandleNotification(aNotification);
                    break;
            }
        }

        public override void HandleStateChanged(ApplicationState aState)
        {
            base.HandleStateChanged(aState);

            // In the Login state the session list, logout and username controls are hidden; in
            // every other state they are shown.
            bool hideControlsForLogin = aState == ApplicationState.Login;
            View.SetSessionListActive(!hideControlsForLogin);
            View.SetLogoutActive(!hideControlsForLogin);
            View.SetUsernameActive(!hideControlsForLogin);
            
            View?.Show();
        }
        #endregion

        #region Handlers
        private void OnLoginStatusChanged(LoginState loginState)
        {
            // Any other login state leaves the controls unchanged; only state changes toggle the
            // username control.
            switch (loginState)
            {
                case LoginState.LOGOUT:
                    View.SetSessionListActive(false);
                    View.SetLogoutActive(false);
                    break;
                case LoginState.LOGIN_SUCCESSFUL:
                    View.SetSessionListActive(true);
                    View.SetLogoutActive(true);
                    break;
            }
        }
        #endregion

        #region Notifications        
        private void View_OnMenuClick()
        {
        }

        private void View_OnSessionListClick()
        {
            // When the session list is already showing, the click only fetches sessions again;
            // otherwise it requests the state change.
            if (TheApplicationProxy.State == ApplicationState.SessionList)
            {
                TheReviewManagementProxy.GetSessions();
            }
            else
            {
                SendNotification(ApplicationNotifications.SetApplicationState, ApplicationState.SessionList);
            }
        }

        private void View_OnLogoutClick()
        {
            SendNotification(ApplicationNotifications.ShowDialog, new DialogVO()
            {
                Title = TitleStrings.LOGOUT,
                Body = BodyStrings.LOGOUT,
                Btn1Active = true,
                Btn1Label = ButtonStrings.YES,
                Btn1Callback = (int dropdownValue) =>
                {
                    // Only Yes logs out; the No button has no callback.
                    SendNotification(ApplicationNotifications.LogOutUser);
                },
                Btn2Active = true,
                Btn2Label = ButtonStrings.NO
            });
        }

        private void View_OnExitClick()
        {
            SendNotification(ApplicationNotifications.ShowDialog, new DialogVO()
            {
                Title = TitleStrings.EXIT,
                Body = BodyStrings.EXIT,
                Btn1Active = true,
                Btn1Label = ButtonStrings.YES,
                Btn1Callback = (int dropdownValue) =>
                {
                    // Application.Quit has no effect when running inside the Unity editor.
                    Application.Quit();
                },
                Btn2Active = true,
                Btn2Label = ButtonStrings.NO
            });
        }
        #endregion
    }
}
