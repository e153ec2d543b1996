/*
 * Mediates the review screen: it routes the review view's button events to handlers, and most
 * handlers turn a click into an application notification. It also updates the view when the
 * selected session item, its status or the annotation list changes. The list rebuild and most
 * incoming-notification handlers return early unless the application state equals the Review state
 * set in OnRegister. Reject, approve-with-changes and approve compare the requested status with
 * the current user's existing decision, and when the two differ they ask for confirmation in a
 * dialog before going on. The review management proxy supplies the session, the current item and
 * the user roles. The annotations proxy supplies each item's annotations and holds the status
 * being chosen.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Lorneren.ReviewTool.Model.VO;
using PureMVC.Interfaces;
using Lorneren.ReviewTool.View.Components;
using UnityEngine;
using Lorneren.ReviewTool.Model.Utils;
using System.Text;
using Lorneren.ReviewTool.Controller.Commands;
using Lorneren.ReviewTool.Model.Enums;

namespace Lorneren.ReviewTool.View.Mediators
{
    public class ReviewMediator : BaseMediator
    {
        #region Constants
        public new const string NAME = "ReviewMediator";
        #endregion

        #region Properties
        /// <summary>
        /// Adds to the base interests the four notifications that HandleNotification dispatches
        /// below; a new list is built on every read.
        /// </summary>
        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>(base.ListNotificationInterests)
                {
                    ApplicationNotifications.SelectedSessionItemChanged,
                    ApplicationNotifications.SelectedSessionItemUpdated,
                    ApplicationNotifications.SelectedSessionStatusChanged,
                    ApplicationNotifications.AnnotationListUpdated
                };
            }
        }

        /// <summary>
        /// The as cast yields null rather than throwing if the stored component is of another type,
        /// which is why OnRegister checks for null.
        /// </summary>
        public ReviewViewComponent View
        {
            get
            {
                return ViewComponent as ReviewViewComponent;
            }
        }
        #endregion

        #region Cstor
        public ReviewMediator(ReviewViewComponent aView) : base(NAME, aView)
        {
        }
        #endregion

        #region Init
        public override void OnRegister()
        {
            // This is the state the State checks below compare against, so the mediator acts only
            // while Review is the current application state.
            ViewState = ApplicationState.Review;

            if (View != null)
            {
                // The view starts inactive, and each view event is then routed to the matching
                // View_ handler in this class.
                View.gameObject.SetActive(false);
                View.OnPrevItem += View_OnPrevItem;
                View.OnNextItem += View_OnNextItem;
                View.OnReject += View_OnReject;
                View.OnApproveChanges += View_OnApproveChanges;
                View.OnApprove += View_OnApprove;
                View.OnFinish += View_OnFinish;
                View.OnChangeCamera += View_OnChangeCamera;
                View.OnReviewItemClicked += View_OnReviewItemClicked;
                View.OnViewFeedbackClicked += View_OnViewFeedbackClicked;
                View.OnMenuOpen += View_OnMenuOpen;
                View.OnMenuClose += View_OnMenuClose;
            }
        }
        #endregion

        #region Update
        public override void HandleNotification(INotification aNotification)
        {
            // The base handler runs first for every notification, and only the names listed in
            // ListNotificationInterests are handled after it.
            base.HandleNotification(aNotification);

            switch (aNotification.Name) {
                // An update to the selected item and a change of selection both refresh the title,
                // status icon, active list entry and decision buttons.
                case ApplicationNotifications.SelectedSessionItemUpdated:
                case ApplicationNotifications.SelectedSessionItemChanged:
                    // The body is cast with as, so a body of another type arrives as null and
                    // takes the no-current-item path.
                    OnSelectedSessionItemChanged(aNotification.Body as SessionItem);
                    break;
                case ApplicationNotifications.SelectedSessionStatusChanged:
                    OnSelectedStatusChanged(aNotification.Body as string);
                    break;
                case ApplicationNotifications.AnnotationListUpdated:
                    OnAnnotationListUpdated(); 
                    break;
            }
        }
        #endregion

        #region Session
        /// <summary>
        /// Rebuilds the item list, re-sends the scene offset that matches whether the menu is
        /// currently open, and enables Finish only when the proxy reports the current session
        /// finished.
        /// </summary>
        public override void ShowView()
        {
            base.ShowView();

            PopulateSessionListItems();

            if (View.MenuOpen)
            {
                View_OnMenuOpen();
            }
            else
            {
                View_OnMenuClose();
            }

            View.SetFinishButtonActive(TheReviewManagementProxy.GetCurrentSessionFinished());
        }



        public void FinishSession()
        {
            // Only the request is sent here, with the current session as its body; this method
            // does not close the session itself.
            SendNotification(ApplicationNotifications.RequestSessionFinish, TheReviewManagementProxy.CurrentSession);
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Refreshes annotation counts and the Finish button, closes the feedback panel, and hides
        /// the activity indicator that was shown with this mediator's NAME, such as the one
        /// ApproveSessionItem shows.
        /// </summary>
        private void OnAnnotationListUpdated()
        {
            if (TheApplicationProxy.State != ViewState)
                return;

            PopulateSessionListItems();

            View.SetFinishButtonActive(TheReviewManagementProxy.GetCurrentSessionFinished());
            View.HideFeedback();
            SendNotification(ApplicationNotifications.HideActivityIndicator, NAME);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Rebuilds the list from scratch: each item is added with its id, title, the count of
        /// annotations stored for that id, and its status. A null session or a null item list
        /// leaves the list empty. For example, an item with three annotations shows a count of 3.
        /// </summary>
        private void PopulateSessionListItems()
        {
            if (TheApplicationProxy.State != ViewState)
                return;

            // Clear existing items
            View.ClearReviewItems();

            // Add review items
            Session session = TheReviewManagementProxy.CurrentSession;
            if (session != null && session.sessionItems != null)
            {
                foreach (SessionItem sessionItem in session.sessionItems)
                {
                    View.AddReviewItem(sessionItem._id, sessionItem.title,
                        TheAnnotationsProxy.GetAnnotationsBySessionItemID(sessionItem._id).Count,
                        sessionItem.GetSessionItemStatus());
                }
            }
        }

        
        #endregion

        #region Events
        private void View_OnPrevItem()
        {
            // The proxy picks the previous item, and whatever it returns, null included, is sent
            // as the selection request.
            SendNotification(ApplicationNotifications.RequestSelectSessionItem, TheReviewManagementProxy.GetPreviousSessionItem());
        }

        private void View_OnNextItem()
        {
            SendNotification(ApplicationNotifications.RequestSelectSessionItem, TheReviewManagementProxy.GetNextSessionItem());
        }

        private void View_OnReviewItemClicked(string id)
        {
            // Looks up the clicked id in the current session's items; an id that matches nothing
            // yields null, which is still sent as the request body.
            SessionItem sessionItemToSelect = TheReviewManagementProxy.CurrentSession.sessionItems.FirstOrDefault(item => item._id == id);
            SendNotification(ApplicationNotifications.RequestSelectSessionItem, sessionItemToSelect);
        }

        private void View_OnViewFeedbackClicked(string id)
        {
            // The feedback entries are filled before the panel is shown.
            PopulateFeedbackItems(id);
            View.ShowFeedback();
        }

        private void View_OnChangeCamera(string aCameraPreset)
        {
            SendNotification(ApplicationNotifications.RequestSetCameraPreset, aCameraPreset);            
        }

        /// <summary>
        /// Returns the current user's existing decision on the current item, or null if that user
        /// has not decided yet. Roles are checked in this order: manager or admin, then approver,
        /// then reviewer, then anything else. The first match picks the reviewed-check and the
        /// status getter; the status read with false is tested, and the one read with true is
        /// returned. For example, a user holding both APPROVER and REVIEWER is treated as an
        /// approver.
        /// </summary>
        private string CurrentSessionItemStatus
        {
            get
            {
                // get session item status according to user role
                if(TheReviewManagementProxy.GetUser().role.Contains(Roles.MANAGER) ||
                    TheReviewManagementProxy.GetUser().role.Contains(Roles.ADMIN))
                {
                    if (SessionStatus.SessionItemIsReviewedInternal(TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus(false)))
                        return TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus(true);
                    else
                        return null;
                }
                else if (TheReviewManagementProxy.GetUser().role.Contains(Roles.APPROVER))
                {
                    if (SessionStatus.SessionItemIsReviewedExternal(TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus(false)))
                        return TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus(true);
                    else
                        return null;
                }
                else if (TheReviewManagementProxy.GetUser().role.Contains(Roles.REVIEWER))
                {
                    if (SessionStatus.SessionItemIsReviewedExternal(TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatusByUserRole(Roles.REVIEWER, false)))
                        return TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatusByUserRole(Roles.REVIEWER, true);
                    else
                        return null;
                }
                else
                {
                    if (SessionStatus.SessionItemIsReviewed(TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus(false)))
                        return TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus(true);
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// True when the user has no decision yet or the requested status equals it, so no
        /// change-of-decision warning is needed. For example, current REJECTED with requested
        /// REJECTED gives true, while current APPROVED with requested REJECTED gives false.
        /// </summary>
        private bool CanShowAnnotation(string aStatus)
        {
            string currentStatus = CurrentSessionItemStatus;
            if (currentStatus == null || currentStatus == aStatus) return true;
            else return false;
        }

        private void View_OnReject()
        {
            // The chosen status is stored on the annotations proxy before any dialog opens;
            // pressing No in the status warning resets it to an empty string.
            TheAnnotationsProxy.CurrentStatus = SessionStatus.SessionItemREJECTED;

            if (CanShowAnnotation(SessionStatus.SessionItemREJECTED))
            {
                ShowAnnotationDialog();
            }
            else
            {
                // The old status shown in the warning comes from GetSessionItemStatus with no
                // arguments; it is upper-cased here and lower-cased again inside
                // ShowStatusWarning.
                ShowStatusWarning(SessionStatus.SessionItemREJECTED, TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus().ToUpper(),
                (int dropdownValue) =>
                {
                    ShowAnnotationDialog();
                });
            }            
        }

        private void View_OnApproveChanges()
        {
            // Same flow as View_OnReject, using the approved-with-changes status.
            TheAnnotationsProxy.CurrentStatus = SessionStatus.SessionItemAPPROVED_WITH_CHANGES;

            if (CanShowAnnotation(SessionStatus.SessionItemAPPROVED_WITH_CHANGES))
            {
                ShowAnnotationDialog();
            }
            else
            {
                ShowStatusWarning(SessionStatus.SessionItemAPPROVED_WITH_CHANGES, TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus().ToUpper(), 
                (int dropdownValue) =>
                {
                    ShowAnnotationDialog();
                });
            }
        }

        /// <summary>
        /// Approval opens no annotation dialog: it is sent directly, and an item the user has
        /// already approved is left untouched.
        /// </summary>
        private void View_OnApprove()
        {
            if (CurrentSessionItemStatus == SessionStatus.SessionItemAPPROVED)
                return;

            if (CanShowAnnotation(SessionStatus.SessionItemAPPROVED))
            {
                ApproveSessionItem();
            }
            else
            {
                // Unlike the other two decisions, approval stores the status only on the warning
                // path.
                TheAnnotationsProxy.CurrentStatus = SessionStatus.SessionItemAPPROVED;

                ShowStatusWarning(SessionStatus.SessionItemAPPROVED, TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus().ToUpper(), 
                    (int dropdownValue) =>
                {
                    ApproveSessionItem();
                });
            }
        }

        private void ApproveSessionItem()
        {
            // The indicator is shown under NAME, and OnAnnotationListUpdated hides it with the
            // same body.
            SendNotification(ApplicationNotifications.ShowActivityIndicator, NAME);
            SendNotification(ApplicationNotifications.RequestApproveSessionItem, TheReviewManagementProxy.CurrentSessionItem);
        }

        private void View_OnFinish()
        {
            // Only Yes calls FinishSession; the No button has no callback.
            SendNotification(ApplicationNotifications.ShowDialog, new DialogVO()
             {
                 Title = TitleStrings.CLOSE_SESSION,
                 Body = BodyStrings.CLOSE_SESSION,
                 Btn1Active = true,
                 Btn1Label = ButtonStrings.YES,
                 Btn1Callback = (int dropdownValue) =>
                 {
                     FinishSession();
                 },
                 Btn2Active = true,
                 Btn2Label = ButtonStrings.NO
             });
        }

        private void View_OnMenuOpen()
        {
            // While the menu is open the scene image offset is (190, 0); closing the menu sends
            // zero to remove the shift.
            float offsetX = 190f;
            SendNotification(ApplicationNotifications.ApplySceneImageOffset, new Vector2(offsetX, 0));
        }

        private void View_OnMenuClose()
        {
            SendNotification(ApplicationNotifications.ApplySceneImageOffset, Vector2.zero);
        }
        #endregion

        #region Dialogs

        /// <summary>
        /// Builds a four-line body: the first prompt, then the old status in bold italics followed
        /// by a period, then the second prompt, then the new status in bold italics with a question
        /// mark. Both statuses are lower-cased for display. Yes runs the given callback, and No
        /// clears the status stored on the annotations proxy.
        /// </summary>
        private void ShowStatusWarning(string newStatus, string oldStatus, Action<int> callback)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(BodyStrings.CHANGE_CURRENT_DECISION);
            sb.AppendLine();
            sb.Append("<b><i>" + oldStatus.ToLower() + "</i></b>.");
            sb.AppendLine();
            sb.Append(BodyStrings.CHANGE_CURRENT_DECISION2);
            sb.AppendLine();
            sb.Append("<b><i>" + newStatus.ToLower() + "</i></b>?");

            SendNotification(ApplicationNotifications.ShowDialog, new DialogVO()
            {
                Title = TitleStrings.CHANGE_TO_OTHER_DECISION,
                Body = sb.ToString(),
                Btn1Active = true,
                Btn1Label = ButtonStrings.YES,
                Btn1Callback = callback,
                Btn2Active = true,
                Btn2Label = ButtonStrings.NO,
                Btn2Callback = (int dropdownValue) =>
                {
                    TheAnnotationsProxy.CurrentStatus = "";
                }
            });
        }

        private void ShowAnnotationDialog()
        {
            // The current item is passed as the body; the receiver of ShowAnnotationsDialog
            // decides what the dialog shows.
            SendNotification(ApplicationNotifications.ShowAnnotationsDialog, TheReviewManagementProxy.CurrentSessionItem);
        }

        #endregion

        #region Feedback
        /// <summary>
        /// The session item id is used both to look up the item and to filter its annotations.
        /// </summary>
        private void PopulateFeedbackItems(string aSessionItemId)
        {
            // Old entries are cleared first, then the header is set to the looked-up item's title
            // and status icon.
            View.ClearFeedbackItems();

            SessionItem sessionItem = TheReviewManagementProxy.GetSessionItemById(aSessionItemId);
            View.SetFeedbackViewItemTitle(sessionItem.title);
            View.SetFeedbackViewStatusIcon(sessionItem.GetSessionItemStatus());
            
            List<AnnotationVO> annotations = TheAnnotationsProxy.GetAnnotationsBySessionItemID(aSessionItemId);
            // Each entry is numbered from 1 against the total. For example, three annotations are
            // labelled 1/3, 2/3 and 3/3, in the order the proxy returns them.
            int totalItems = annotations.Count;
            int index = 1;
            annotations.ForEach(item => {
                string itemCount = index + "/" + totalItems;
                View.AddFeedbackItem(
                    item.sessionItemStatus,
                    itemCount,
                    item.user,
                    FormatUtils.DateToString(item.date), 
                    item.comments, 
                    item.annotatedImageUrl, 
                    item.referenceImageUrl);
                index++;
            });

            // update feedback buttons
            UpdateCurrentSessionItemStatusButton();
        }
        #endregion

        #region Notification Handlers

        /// <summary>
        /// Highlights one of the three decision buttons according to the status of the proxy's
        /// current item, or none for any other status. Each case sets all three buttons, so no
        /// earlier highlight remains.
        /// </summary>
        private void UpdateCurrentSessionItemStatusButton()
        {
            switch (TheReviewManagementProxy.CurrentSessionItem.GetSessionItemStatus())
            {
                case SessionStatus.SessionItemAPPROVED:
                    View.UpdateApprovedButton(true);
                    View.UpdateRejectedButtonLabel(false);
                    View.UpdateApprovedWithChangesButtonLabel(false);
                    break;
                case SessionStatus.SessionItemREJECTED:
                    View.UpdateApprovedButton(false);
                    View.UpdateApprovedWithChangesButtonLabel(false);
                    View.UpdateRejectedButtonLabel(true);
                    break;
                case SessionStatus.SessionItemAPPROVED_WITH_CHANGES:
                    View.UpdateRejectedButtonLabel(false);
                    View.UpdateApprovedButton(false);
                    View.UpdateApprovedWithChangesButtonLabel(true);
                    break;
                default:
                    View.UpdateRejectedButtonLabel(false);
                    View.UpdateApprovedWithChangesButtonLabel(false);
                    View.UpdateApprovedButton(false);
                    break;
            }
        }

        /// <summary>
        /// Shows the review buttons only while there is a current item and the current user may
        /// review, and only while the Review state is active.
        /// </summary>
        private void UpdateApprovalState()
        {
            if (TheApplicationProxy.State != ViewState)
                return;

            bool canUserReview = TheReviewManagementProxy.CanUserReview();
            Debug.Log("UpdateApprovalState: Can user review: " + canUserReview);
            View.SetReviewButtonsActive(canUserReview && TheReviewManagementProxy.CurrentSessionItem != null);
        }

        /// <summary>
        /// Refreshes every view part that depends on the selected item, ending with the decision
        /// buttons and review-button visibility.
        /// </summary>
        private void OnSelectedSessionItemChanged(SessionItem sessionItem)
        {
            if (TheApplicationProxy.State != ViewState)
                return;

            // No current item (a session without items): its title is cleared and the review
            // buttons hidden.
            if (sessionItem == null)
            {
                View.SetCurrentReviewItemTitle("");
                UpdateApprovalState();
                return;
            }

            View.SetCurrentReviewItemTitle(sessionItem.title);
            View.SetFeedbackViewItemTitle(sessionItem.title);
            View.SetFeedbackViewStatusIcon(sessionItem.GetSessionItemStatus());
            // Marks the entry with this id as active in the item list.
            View.SetActiveReviewItemButton(sessionItem._id);
            UpdateCurrentSessionItemStatusButton();
            UpdateApprovalState();
        }

        /// <summary>
        /// The status string is only logged; review-button visibility is recomputed from the proxy
        /// rather than from the body.
        /// </summary>
        private void OnSelectedStatusChanged(string aStatus)
        {
            Debug.Log("OnSelectedStatusChanged: " + aStatus);
            UpdateApprovalState();
        }
        #endregion
    }
}
