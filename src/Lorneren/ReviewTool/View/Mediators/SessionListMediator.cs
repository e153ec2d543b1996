/*
 * Mediates the session list screen. On show it picks a display role for the current user, shows
 * the activity indicator, and asks the proxy for sessions and users; when SessionListChanged
 * arrives, it rebuilds the rows and shows the view. The user array from UserListChanged is kept in
 * a field and fills the approver and reviewer dropdowns. The chosen dropdown index is mapped back
 * to a user by filtering that same array the same way, and an assign request is sent for the
 * session id stored when the dialog opened. A SessionUserAssigned notification starts another full
 * refresh.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using Lorneren.ReviewTool.View.Components;
using Lorneren.ReviewTool.Model.VO;
using UnityEngine;
using Lorneren.ReviewTool.Model.Utils;
using Lorneren.ReviewTool.Model.Params;
using Lorneren.ReviewTool.Model.Enums;
using System.Linq;
using UnityEngine.UI;
using Alsanex.UnityLib.Utilities.Logging;

namespace Lorneren.ReviewTool.View.Mediators
{
    public class SessionListMediator : BaseMediator
    {
        #region Constants
        public new const string NAME = "SessionListMediator";
        #endregion

        #region Properties
        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>(base.ListNotificationInterests)
                {
                    ApplicationNotifications.UserListChanged,
                    ApplicationNotifications.SessionListChanged,
                    ApplicationNotifications.SessionUserAssigned
                };
            }
        }

        public SessionListViewComponent View
        {
            get
            {
                return ViewComponent as SessionListViewComponent;
            }
        }
        #endregion

        #region Cstor
        public SessionListMediator(SessionListViewComponent aView) : base(NAME, aView)
        {
        }
        #endregion

        #region Init
        public override void OnRegister()
        {
            base.OnRegister();

            // The view starts inactive; it is shown at the end of OnSessionListChanged.
            ViewState = ApplicationState.SessionList;

            if (View != null)
            {
                View.gameObject.SetActive(false);

                View.OnItemSelected += View_OnItemSelected;

                View.OnSelectApprover += View_OnSelectApprover;
                View.OnSelectReviewer += View_OnSelectReviewer;
            }
        }
        #endregion

        #region Notifications
        public override void HandleNotification(INotification aNotification)
        {
            base.HandleNotification(aNotification);

            switch (aNotification.Name)
            {
                case ApplicationNotifications.UserListChanged:
                    OnUsersListChanged(aNotification.Body as UserVO[]);
                    break;
                case ApplicationNotifications.SessionListChanged:
                    // This is a direct cast: a body that is not a List<Session> throws, while a
                    // null body passes through and leaves the list empty.
                    OnSessionListChanged((List<Session>)aNotification.Body);
                    break;
                case ApplicationNotifications.SessionUserAssigned:
                    CreateSessionList();
                    break;
            }
        }
        #endregion

        #region Session
        public override void ShowView()
        {
            // Showing does not reveal the view right away; it only starts the fetch, and
            // OnSessionListChanged shows the view once sessions arrive.
            CreateSessionList();
        }

        private void CreateSessionList()
        {
            SendNotification(ApplicationNotifications.ShowActivityIndicator, NAME);

            string[] roles = TheReviewManagementProxy.GetUser().role;

            // Admins get the manager view. Roles are checked from highest down, so a user with
            // several roles gets the first match. With no matching role, the previous
            // CurrentUserRole is kept and only a warning is logged.
            if (roles.Contains(Roles.ADMIN) || roles.Contains(Roles.MANAGER))
            {
                View.CurrentUserRole = Roles.MANAGER;
            }
            else if (roles.Contains(Roles.APPROVER))
            {
                View.CurrentUserRole = Roles.APPROVER;
            } 
            else if (roles.Contains(Roles.REVIEWER))
            {
                View.CurrentUserRole = Roles.REVIEWER;
            }
            else
            {
                DebugLogger.LogWarning("No Relevant user role found for session list");
            }

            TheReviewManagementProxy.GetSessions();
            TheReviewManagementProxy.GetUsers();
        }

        #endregion
        #region Notifications
        private void OnSessionListChanged(List<Session> aSessions)
        {
            // Hides the indicator that CreateSessionList showed under the same NAME.
            SendNotification(ApplicationNotifications.HideActivityIndicator, NAME);

            // Existing rows are disposed before the rebuild; a null list leaves the view empty but
            // still shows it.
            View.Dispose();

            if (aSessions != null)
            {
                foreach (Session session in aSessions)
                {
                    string sessionStatus = session.status;
                    // Only the manager view shows the raw session status; every other role sees
                    // the proxy's translation of it.
                    if (View.CurrentUserRole != Roles.MANAGER)
                    {
                        sessionStatus = TheReviewManagementProxy.TranslateSessionStatus(sessionStatus);
                    }

                    // The last column reads reviewed/total; for example, two of five items
                    // reviewed gives 2/5.
                    View.AddItem(session._id, sessionStatus,
                        session.title, session.description,
                        FormatUtils.DateToString(session.updatedAt), 
                        session.creator.fullName, 
                        session.artist.fullName, 
                        session.approver.fullName, 
                        session.reviewer.fullName,
                        session.GetReviewedItemCount() + "/" + session.GetTotalSessionItems());
                }
            }

            base.ShowView();
        }

        private void OnUsersListChanged(UserVO[] usersList)
        {
            Debug.Log("User list updated");
            // Stored for the approver and reviewer dropdowns, which read this array each time a
            // selection dialog opens.
            users = usersList;
        }
        #endregion

        #region Private variables

        UserVO[] users;
        /// <summary>
        /// Set when a selection dialog opens, and read when its OK callback sends the assign
        /// request.
        /// </summary>
        string _selectedSessionId;
        #endregion
        #region Notifications
        private void View_OnItemSelected(string aId)
        {
            SendNotification(ApplicationNotifications.RequestSelectSession, aId);
        }

        #endregion

        /// <summary>
        /// Builds dropdown options from the users holding the APPROVER role, in array order. The OK
        /// callback passes the selected index, and GetUserOfIndexAndRole resolves it against the
        /// same filtered order.
        /// </summary>
        private void View_OnSelectApprover(string id)
        {
            _selectedSessionId = id;
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            users.ToList().ForEach(user => {
                
                if (user.role.Contains(Roles.APPROVER))
                {
                    options.Add(new Dropdown.OptionData(user.fullName));
                }
            });
            SendNotification(ApplicationNotifications.ShowDialog, new DialogVO()
            {
                Title = "Select approver",
                Body = "Please select an approver for this session item:",
                DropdownActive = true,
                DropDownOptions = options,
                Btn1Active = true,
                Btn1Label = ButtonStrings.OK,
                Btn1Callback = (int dropdownValue) => {
                    RequestUpdateApprover(dropdownValue);
                },
                Btn2Active = true,
                Btn2Label = ButtonStrings.CANCEL
            });
        }

        /// <summary>
        /// Same as View_OnSelectApprover, but filtered on the REVIEWER role.
        /// </summary>
        private void View_OnSelectReviewer(string id)
        {
            _selectedSessionId = id;
            List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
            users.ToList().ForEach(user => {

                if (user.role.Contains(Roles.REVIEWER))
                {
                    options.Add(new Dropdown.OptionData(user.fullName));
                }
            });
            SendNotification(ApplicationNotifications.ShowDialog, new DialogVO()
            {
                Title = "Select reviewer",
                Body = "Please select a reviewer for this session item:",
                DropdownActive = true,
                DropDownOptions= options,
                Btn1Active = true,
                Btn1Label = ButtonStrings.OK,
                Btn1Callback = (int dropdownValue) => {
                    RequestUpdateReviewer(dropdownValue);
                },
                Btn2Active = true,
                Btn2Label = ButtonStrings.CANCEL
            });
        }

        /// <summary>
        /// Filters the stored users by role and returns the one at the index, or null when the
        /// index is past the end. For example, with users A (approver), B (reviewer) and C
        /// (approver), index 1 for APPROVER gives C.
        /// </summary>
        private UserVO GetUserOfIndexAndRole(int aIndex, string aRole)
        {
            List<UserVO> theUsers = new List<UserVO>();
            users.ToList().ForEach(user => {

                if (user.role.Contains(aRole))
                {
                    theUsers.Add(user);
                }
            });
            if(theUsers.Count > 0 && theUsers.Count > aIndex)
            {
                return theUsers.ElementAt(aIndex);
            }

            return null;
        }

        private void RequestUpdateApprover(int aUserIndex)
        {
            UserVO theUser = GetUserOfIndexAndRole(aUserIndex, Roles.APPROVER);
            // When no user matches, nothing is sent and no indicator is shown.
            if (theUser != null)
            {
                SendNotification(ApplicationNotifications.ShowActivityIndicator, NAME);
                SendNotification(ApplicationNotifications.requestAssignUserToSession, new AssignUserParams(_selectedSessionId, Roles.APPROVER, theUser));
            }
        }

        private void RequestUpdateReviewer(int aUserIndex)
        {
            UserVO theUser = GetUserOfIndexAndRole(aUserIndex, Roles.REVIEWER);
            if (theUser != null)
            {
                SendNotification(ApplicationNotifications.ShowActivityIndicator, NAME);
                SendNotification(ApplicationNotifications.requestAssignUserToSession, new AssignUserParams(_selectedSessionId, Roles.REVIEWER, theUser));
            }
        }
    }
}
