/*
 * Plays an onboarding video and overlays timed title and description panels on it. Populate picks
 * the portrait or landscape layout prefab from the data's orientation, tears down any earlier
 * layout and playback through Dispose, clones the layout, wires its skip button and calls
 * StartVideo. StartVideo fills the device folder into the URL, then one coroutine prepares the
 * player and a second polls until it is ready, playing it or reporting failure through
 * OnSkipClick(true). While the video plays, Update finds the content segment that covers the
 * playback time and switches the layout and progress items whenever that segment changes. The
 * furthest segment reached is what HasWatchedOnboarding checks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Alsanex.UnityLib.UI;
using Lorneren.Bikes.Model.VO.API;
using UnityEngine.Video;

namespace Lorneren.Bikes.View.Components 
{
    public class OnBoardingView : BaseFadeTransitionBehavior
    {
        /// <summary>
        /// Prefabs only: Populate clones one of them under this transform, and the clone becomes
        /// CurrentLayout.
        /// </summary>
        public OnBoardingLayout LayoutPortrait;
        public OnBoardingLayout LayoutLandscape;
        public VideoPlayer videoPlayer;
        public RawImage videoTexture;

        public delegate void OnVideoPrepared();
        /// <summary>
        /// Raised once per playback from Update, after the video time passes 0.1 s; Dispose clears
        /// IsPrepared, so the next Populate can raise it again.
        /// </summary>
        public OnVideoPrepared OnVideoIsPrepared;
        public delegate void OnSkip(bool failed);
        /// <summary>
        /// The argument is true when playback failed (an error event or a prepare timeout) and
        /// false when the user pressed the skip button.
        /// </summary>
        public OnSkip OnSkipClick;

        protected OnBoardingLayout CurrentLayout;
        protected OnBoardingVO CurrentOnBoarding;
        /// <summary>
        /// -1 means no segment covers the current time; HighestContentIndex only grows and records
        /// the furthest segment shown since the last Populate.
        /// </summary>
        protected int CurrentContentIndex = -1;
        protected int HighestContentIndex = -1;
        protected bool IsPrepared = false;

        public bool HasWatchedOnboarding()
        {
            // With 4 content items, this holds only once HighestContentIndex has reached 3, the
            // last segment.
            if (CurrentOnBoarding != null && CurrentOnBoarding.Content != null && CurrentOnBoarding.Content.Count == HighestContentIndex + 1) return true;
            return false;
        }

        public void Dispose()
        {
            // StartVideo adds this handler on every call, so removing it here keeps a single
            // subscription per playback.
            videoPlayer.errorReceived -= OnErrorReceived;
            videoPlayer.Stop();
            videoTexture.gameObject.SetActive(false);
            videoTexture.texture = null;
            IsPrepared = false;

            if (CurrentLayout)
            {
                CurrentLayout.SkipButton.onClick.RemoveAllListeners();
                CurrentLayout.Progress.Dispose();
                // DestroyImmediate removes the old layout at once, before Populate clones the
                // replacement under the same parent.
                DestroyImmediate(CurrentLayout.gameObject);
                CurrentLayout = null;
            }
        }

        public void Populate(OnBoardingVO aVO, string aSkipText)
        {
            // A null VO leaves the current layout and video untouched.
            if (aVO == null) return;
            CurrentOnBoarding = aVO;

            OnBoardingLayout aLayout = LayoutPortrait;
            if (CurrentOnBoarding.Orientation == OnBoardingVO.OnBoardingOrientation.Landscape) 
            {
                aLayout = LayoutLandscape;
            }

            // Dispose stops the running video and removes the old layout; the indices are reset
            // afterwards so the new content starts from "no segment".
            Dispose();
            CurrentContentIndex = -1;
            HighestContentIndex = -1;

            CurrentLayout = Instantiate<OnBoardingLayout>(aLayout, transform);
            CurrentLayout.SkipButton.onClick.RemoveAllListeners();
            CurrentLayout.SkipButton.onClick.AddListener(OnSkipHandler);
            // aSkipText must be non-null because ToUpper is called on it.
            CurrentLayout.SkipText.text = aSkipText.ToUpper();
            // One progress item per content segment; the bar stays hidden until Update finds a
            // segment covering the playback time.
            CurrentLayout.Progress.CreateItems(CurrentOnBoarding.Content.Count);
            CurrentLayout.Progress.gameObject.SetActive(false);

            StartVideo(CurrentOnBoarding.VideoUrl);
        }

        /// <summary>
        /// Letterboxes the video inside this RectTransform by shrinking one axis. For a 1000x500
        /// view and a 1920x1080 video (aspect about 1.78), 2 &gt; 1.78, so the x scale is
        /// 500*1.78/1000 ≈ 0.89 and y stays 1.
        /// </summary>
        public void UpdateScale()
        {
            if (videoTexture == null || videoTexture.texture == null) return;

            RectTransform aRectTransform = transform as RectTransform;
            Vector2 aSize = new Vector2(aRectTransform.rect.width, aRectTransform.rect.height);

            float width = videoTexture.texture.width;
            float height = videoTexture.texture.height;
            float aspect = width / height;

            if (aSize.x / aSize.y > aspect)
            {
                videoTexture.transform.localScale = new Vector3((aSize.y * aspect) / aSize.x, 1, 1);
            }
            else
            {
                videoTexture.transform.localScale = new Vector3(1, (aSize.x / aspect) / aSize.y, 1);
            }
        }

        public void StartVideo(string aUrl)
        {
            videoPlayer.playOnAwake = false;
            videoPlayer.isLooping = true;
            videoPlayer.errorReceived += OnErrorReceived;

            string video = aUrl;
                        
            // Long side divided by short side, so orientation does not matter: 1920x1080 gives
            // 1.78 and uses "phone", while 2048x1536 gives 1.33 and uses "ipad".
            var aspectRatio = Screen.height < Screen.width ? (float)Screen.width / (float)Screen.height : (float)Screen.height / (float)Screen.width;
            string aFolder = "phone";
            if (aspectRatio < 1.6f) aFolder = "ipad";

            // Only the {device} placeholder is substituted; a URL without it is used unchanged.
            video = video.Replace("{device}", aFolder);

            videoPlayer.source = VideoSource.Url;
            videoPlayer.url = video;

            StopCoroutine(DoPrepareVideo());
            StartCoroutine(DoPrepareVideo());
        }

        IEnumerator DoPrepareVideo()
        {
            yield return new WaitForSeconds(0.2f);
            videoPlayer.Prepare();

            StopCoroutine(DoPlayVideo());
            StartCoroutine(DoPlayVideo());            
        }

        IEnumerator DoPlayVideo() 
        {
            bool isReady = false;
            // Readiness is polled every 0.25 s, and the budget drops by 0.25 on each pass, so the
            // wait ends after about 10 seconds even if the player never becomes ready.
            float maxSecondsPrepareWait = 10f;

            while(isReady == false)
            {
                isReady = videoPlayer.isPrepared || maxSecondsPrepareWait <= 0f;
                maxSecondsPrepareWait -= 0.25f;
                yield return new WaitForSeconds(0.25f);
            }

            // Checked again because the loop also exits on timeout; an unprepared player counts as
            // a failure and is reported as a skip.
            if (videoPlayer.isPrepared)
            {
                videoPlayer.Play();
                videoTexture.texture = videoPlayer.texture;
                videoTexture.gameObject.SetActive(true);
            }
            else
            {
                if (OnSkipClick != null) OnSkipClick(true);
            }
        }

		protected override void OnHideComplete()
		{
			base.OnHideComplete();
            // Once the hide transition ends, video and layout are torn down the same way Populate
            // clears them.
            Dispose();
		}

        protected void OnSkipHandler()
        {
            if (OnSkipClick != null) OnSkipClick(false);
        }

        protected void OnErrorReceived(VideoPlayer aPlayer, string aMessage)
        {
            Debug.LogWarning("Video error received: " + aMessage);
            if (OnSkipClick != null) OnSkipClick(true);
        }
        
        void Update()
        {           
            // Nothing runs until Populate has accepted a VO.
            if (CurrentOnBoarding == null) return;

            if (videoPlayer.isPlaying && videoPlayer.isPrepared) 
            {
                // Requiring the time to pass 0.1 s means frames are actually advancing before
                // listeners are told the video is ready.
                if (IsPrepared == false && videoPlayer.time > 0.1f)
                {
                    IsPrepared = true;

                    if (OnVideoIsPrepared != null) OnVideoIsPrepared();
                }

                int aContentIndex = -1;
                // The first segment whose inclusive Start to End range contains the time wins, so
                // overlapping segments resolve to the lower index, and a time in a gap yields -1.
                for (int aIndex = 0; aIndex < CurrentOnBoarding.Content.Count; aIndex++)
                {
                    OnBoardingContentVO aVO = CurrentOnBoarding.Content[aIndex];
                    if (aVO.Start <= videoPlayer.time && aVO.End >= videoPlayer.time)
                    {
                        aContentIndex = aIndex;
                        break;
                    }
                }

                // The layout is touched only when the segment changes, not on every frame.
                if (CurrentContentIndex != aContentIndex)
                {
                    CurrentContentIndex = aContentIndex;
                    if (CurrentContentIndex > HighestContentIndex) HighestContentIndex = CurrentContentIndex;

                    if (CurrentContentIndex == -1)
                    {
                        CurrentLayout.Hide();
                        CurrentLayout.Progress.gameObject.SetActive(false);
                    } 
                    else 
                    {
                        OnBoardingContentVO aVO = CurrentOnBoarding.Content[CurrentContentIndex];

                        bool isFirst = aContentIndex == 0;
                        // True from the second segment on.
                        bool isPrevEnabled = CurrentContentIndex > 0 && CurrentContentIndex < CurrentOnBoarding.Content.Count;
                        CurrentLayout.Show(aVO.TitleLocalized, aVO.DescriptionLocalized, isFirst, isPrevEnabled);

                        CurrentLayout.Progress.gameObject.SetActive(true);
                        CurrentLayout.Progress.SetItemActive(CurrentContentIndex, 0);
                    }
                }
            }
        }
    }
}
