/*
 * Counts activity-indicator requests by string id. The GameObject and loading panel stay visible
 * while at least one requester is outstanding and are hidden once the last one is removed. A
 * repeated show with the same id is counted once, so a single hide releases it. A forced hide
 * drops every requester at once.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.View.Components.Loading;

namespace Lorneren.Bikes.View.Mediators
{
    public class ActivityIndicatorMediator : Mediator
    {
        public new const string NAME = "ActivityIndicatorMediator";

        public GameObject GameObject => ViewComponent as GameObject;
        public LoadingPanel _LoadingPanel;

        /// <summary>
        /// Ids of the requesters currently holding the indicator open.
        /// </summary>
        private HashSet<string> _Requesters = new HashSet<string>();

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    "ShowActivityIndicator",
                    "HideActivityIndicator",
                    "HideActivityIndicatorForced"
                };
            }
        }

        public ActivityIndicatorMediator(GameObject aGameObject, LoadingPanel aLoadingPanel) : base(NAME, aGameObject)
        {
            _LoadingPanel = aLoadingPanel;
        }

        public override void OnRegister()
        {
            if (GameObject != null)
            {
                GameObject.SetActive(false);
            }
        }

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case "ShowActivityIndicator":
                    AddShowLoadingRequest(aNotification.Body as string);
                    break;
                case "HideActivityIndicator":
                    RemoveShowLoadingRequest(aNotification.Body as string);
                    break;
                case "HideActivityIndicatorForced":
                    RemoveAllLoadingRequests();
                    break;
            }
        }

        private void AddShowLoadingRequest(string aId)
        {
            // HashSet.Add returns false for an id already present, so only a new requester
            // triggers Show.
            if (_Requesters.Add(aId))
            {
                Show();
                _LoadingPanel.Show();
            }
        }

        private void RemoveShowLoadingRequest(string aId)
        {
            // Hiding an unknown id does nothing. With "AC" and "X" both shown, hiding "AC" keeps
            // the indicator visible until "X" is hidden too.
            if (_Requesters.Remove(aId) && _Requesters.Count == 0)
            {
                Hide();
                _LoadingPanel.Hide(false);
            }
        }

        /// <summary>
        /// Hides without checking the earlier state, even when no requests were pending.
        /// </summary>
        private void RemoveAllLoadingRequests()
        {
            _Requesters.Clear();

            Hide();
            _LoadingPanel.Hide(false);
        }

        private void Show()
        {
            if (GameObject != null)
            {
                GameObject.SetActive(true);
            }
        }

        private void Hide()
        {
            if (GameObject != null)
            {
                GameObject.SetActive(false);
            }
        }
    }
}
