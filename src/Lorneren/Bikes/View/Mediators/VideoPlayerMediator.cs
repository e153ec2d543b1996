/*
 * Opens the video view when an OpenVideoPlayer notification carries a non-empty URL string, then
 * tracks the selection and announces that the player opened. The view's back button disposes the
 * view and announces that the player closed. The view starts inactive once the mediator is
 * registered.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.Bikes.Controller;

namespace Lorneren.Bikes.View.Mediators
{
    public class VideoPlayerMediator : Mediator
    {
        public new const string NAME = "VideoPlayerMediator";

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    ApplicationNotifications.OpenVideoPlayer
                };
            }
        }

        public VideoPlayerView View { get { return ViewComponent as VideoPlayerView; } }

        public VideoPlayerMediator(VideoPlayerView aView) : base(NAME, aView) { }

        #region Overrides

        public override void OnRegister()
        {
            if (View != null)
            {
                View.gameObject.SetActive(false);
                // The back handler is attached only when a view exists; it is the one path that
                // sends VideoPlayerClosed.
                View.OnBackButtonPressed = HandleBackButtonPressed;
            }
        }

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case ApplicationNotifications.OpenVideoPlayer:
                    // The body is cast to string; a null or empty URL, or a missing view, is
                    // ignored without tracking or notifying.
                    OpenVideoPlayer((string)aNotification.Body);
                    break;
            }
        }
        #endregion

        private void OpenVideoPlayer(string aUrl)
        {
            if (View != null && !string.IsNullOrEmpty(aUrl))
            {
                View.OpenYoutubeVideo(aUrl);
                AnalyticsProxy.TrackEvent("Videos", "VideoSelect", aUrl);
                // VideoPlayerOpened is sent only after the video has been opened and the analytics
                // event recorded.
                SendNotification(ApplicationNotifications.VideoPlayerOpened);
            }
        }

        private void HandleBackButtonPressed()
        {
            // The view is disposed before VideoPlayerClosed is sent.
            View.Dispose();
            SendNotification(ApplicationNotifications.VideoPlayerClosed);
        }
    }
}
