/*
 * Hosts a YouTube player instantiated from a template under this object and forwards its back
 * button to the OnBackButtonPressed delegate. The view is shown while a video is open and hidden
 * again on Dispose. Opening a video first disposes any previous player, and disposal restores the
 * screen orientation recorded when the video was opened.
 */
using Alsanex.UnityLib.Video;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Lorneren.Bikes.View.Components
{
    public class VideoPlayerView : MonoBehaviour
    {
        public delegate void BackButtonPressed();

        public GameObject VideoPlayerTemplate;
        public Button BackButton;
        public BackButtonPressed OnBackButtonPressed;

        private YoutubePlayer _youtubePlayer;

        ScreenOrientation _orgScreenOrientation;

        public void Start()
        {
            BackButton.onClick.AddListener(() =>
            {
                HandleClick("back");
            });
        }

        public void OpenYoutubeVideo(string aVideoId)
        {
            // Captured before Dispose runs, so replacing a player restores the current orientation
            // rather than one recorded for the earlier video.
            _orgScreenOrientation = UnityEngine.Screen.orientation;
            Dispose();
            var theVideo = Instantiate(VideoPlayerTemplate, transform);
            _youtubePlayer = theVideo.GetComponent<YoutubePlayer>();
            if (_youtubePlayer != null)
            {
                _youtubePlayer.YoutubeId = aVideoId;
                gameObject.SetActive(true);
                // Moved last among its siblings so the back button draws above the new player
                // instance.
                BackButton.transform.SetAsLastSibling();
            }
        }

        public void Dispose()
        {
            if (_youtubePlayer != null)
            {
                _youtubePlayer.Dispose();
                DestroyImmediate(_youtubePlayer.gameObject);
                _youtubePlayer = null;
                UnityEngine.Screen.orientation = _orgScreenOrientation;
                gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Routes by id; only "back" is handled, and it does nothing when no listener is set.
        /// </summary>
        private void HandleClick(string aId)
        {
            switch (aId)
            {
                case "back":
                    if (OnBackButtonPressed != null)
                    {
                        OnBackButtonPressed();
                    }
                    break;
            }
        }
        
    }
}
