/*
 * Builds a Unity UI list with one row per session and relays row clicks and approver or reviewer
 * picks as events carrying the session id. Setting CurrentUserRole first matters: its setter shows
 * the headers of the matching template, and AddItem clones the row prefab of that same template.
 * Show reactivates the list and fades every row in one after another. Hide only deactivates it,
 * while Dispose destroys the rows AddItem made.
 */
using RSG;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Lorneren.ReviewTool.View.Components
{
    public class SessionListViewComponent : MonoBehaviour, IViewComponent
    {
        #region delegates

        /// <summary>
        /// Used by all three events, and each passes the id given to AddItem for that row.
        /// </summary>
        public delegate void ItemSelectedDelegate(string id);

        #endregion

        #region types

        /// <summary>
        /// Pairs a role string with the header object and row prefab used for that role.
        /// </summary>
        [System.Serializable]
        public struct Templates
        {
            public string userRole;
            public GameObject headers;
            public SessionItemComponent itemTemplate;
        }

        #endregion

        #region public methods

        public void AddItem(string id, string status, string title, string description, string date, string creator, string artist, string approver, string reviewer, string numItemsReviewed)
        {
            // Templates is a struct, so when no entry matches the role, FirstOrDefault yields a
            // default value whose itemTemplate is null.
            var template = templates.FirstOrDefault(candidate => candidate.userRole == CurrentUserRole);
            SessionItemComponent item = GameObject.Instantiate<SessionItemComponent>(template.itemTemplate, itemsContainer);


            Texture2D statusIcon = null;
            if (status == "Approved") statusIcon = approvedTexture;
            if (status == "Approved With Changes") statusIcon = changesTexture;
            if (status == "Rejected") statusIcon = rejectedTexture;
            if (status == "New") statusIcon = newTexture;
            if (status == "Updated") statusIcon = updatedTexture;

            // Same mapping as above, so the external and internal icons always match.
            Texture2D externalIcon = null;
            if (status == "Approved") externalIcon = approvedTexture;
            if (status == "Approved With Changes") externalIcon = changesTexture;
            if (status == "Rejected") externalIcon = rejectedTexture;
            if (status == "New") externalIcon = newTexture;
            if (status == "Updated") externalIcon = updatedTexture;

            // Rich-text bold, shown in place of an empty or null artist, reviewer or approver.
            string notAssigned = "<b>Not assigned</b>";

            item.id = id;
            item.InternalStatusIcon = statusIcon;
            item.InternalStatusLabel = (statusIcon == null ? status : "");
            item.ExternalStatusIcon = externalIcon;
            item.ExternalStatusLabel = (externalIcon == null ? status : "");
            item.Title = title;
            item.Description = description;
            item.Date = date;
            item.Creator = creator;
            item.Artist = (string.IsNullOrEmpty(artist) ? notAssigned : artist);
            item.Reviewer = (string.IsNullOrEmpty(reviewer) ? notAssigned : reviewer);
            item.Approver = (string.IsNullOrEmpty(approver) ? notAssigned : approver);
            item.ReviewedItems = numItemsReviewed;

            item.OnSelectApprover += SessionItemComponent_OnSelectApprover;
            item.OnSelectReviewer += SessionItemComponent_OnSelectReviewer;

            // Managers can always pick an approver. Approvers can pick a reviewer only while the
            // session has none.
            item.EnableApproverButton(CurrentUserRole == "manager");
            item.EnableReviewerButton(string.IsNullOrEmpty(reviewer) && CurrentUserRole == "approver");

            // The lambda captures this row's id, so OnItemSelected reports the row that was
            // clicked. The row's GameObject needs a Button component.
            item.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnItemSelected?.Invoke(id);
            });

            _sessionItems.Add(item);
        }

        private void SessionItemComponent_OnSelectApprover(string id)
        {
            OnSelectApprover?.Invoke(id);
        }

        private void SessionItemComponent_OnSelectReviewer(string id)
        {
            OnSelectReviewer?.Invoke(id);
        }

        #endregion

        #region Life Cycle

        public void Dispose()
        {
            // Only rows recorded in _sessionItems are removed. Other children of itemsContainer
            // stay.
            foreach (var item in _sessionItems)
            {
                item.GetComponent<Button>().onClick.RemoveAllListeners();
                UnityEngine.Component.DestroyImmediate(item.gameObject);
            }

            _sessionItems.Clear();
        }

        public void Show()
        {
            gameObject.SetActive(true);

            int index = 0;
            // Inactive children are included and turned on. The last argument grows by 0.1 per
            // item, giving 0.2, 0.3 and 0.4 for the first three.
            foreach (CanvasGroupAlphaTweenComponent item in itemsContainer.GetComponentsInChildren<CanvasGroupAlphaTweenComponent>(true))
            {
                item.gameObject.SetActive(true);
                item.FromTo(0, 1, .25f, (index * .1f) + .2f);
                index++;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #endregion

        #region public fields

        public event ItemSelectedDelegate OnItemSelected;
        public event ItemSelectedDelegate OnSelectApprover;
        public event ItemSelectedDelegate OnSelectReviewer;

        public string CurrentUserRole
        {
            get { return _CurrentUserRole; }
            set
            {
                _CurrentUserRole = value;

                // Only headers whose template role equals the new value stay active, and all
                // others are hidden.
                templates.ForEach(item => item.headers.SetActive(item.userRole == _CurrentUserRole));
            }
        }

        private string _CurrentUserRole;

        [SerializeField]
        public List<Templates> templates;

        public Transform itemsContainer;

        public Texture2D approvedTexture;
        public Texture2D changesTexture;
        public Texture2D rejectedTexture;
        public Texture2D newTexture;
        public Texture2D updatedTexture;

        #endregion

        /// <summary>
        /// Rows created by AddItem, kept so Dispose can strip their click listeners and destroy
        /// them.
        /// </summary>
        protected List<SessionItemComponent> _sessionItems = new List<SessionItemComponent>();
    }
}
