/*
 * Drives an on-screen control bar for a VideoPlayer. Every button funnels through HandleClick into
 * play/pause, 15-second steps, an orientation toggle or showing the controls, while presses and
 * drags on the progress bar seek by horizontal position when seeking is enabled. Update counts
 * frames: after a seek, progress redraws pause until the player reports the seek done and 25 more
 * undragged frames pass, and while playing, the bar hides after 180 frames without a click or
 * seek. Showing and hiding run through the DoShow coroutine; while hidden, a hit-area button is
 * active so a tap brings the controls back.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using Alsanex.UnityLib.Animation;

namespace Alsanex.UnityLib.Video
{
	public class VideoPlayerControls : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
	{
		/// <summary>
		/// When false, Seek returns at once, so presses do nothing and a drag only pauses and then
		/// resumes playback.
		/// </summary>
		public bool SeekingEnabled = false;
		public VideoPlayer videoPlayer;
		public RectTransform ControlBar;
		public Image playbackProgress;
		public Image playbackProgressBar;
		public GameObject playbackProgressBarCircle;
		public Text progressLabel;
		public Text totalTimeLabel;
		public Button PlayButton;
		public Button PauseButton;
		public Button NextStepButton;
		public Button PrevStepButton;
		public Button FullscreenButton;
		public Button FullscreenExitButton;
		public Button BigPlayButton;
		public Button HitAreaButton;
		/// <summary>
		/// Counted in Update frames, not seconds; at 60 fps, 180 frames is about three seconds.
		/// </summary>
		private const int VISIBLE_TIME = 180;
		
		/// <summary>
		/// The playbackProgress RectTransform, taken in Start; Seek maps pointer positions into it
		/// and UpdateProgress uses its width for the circle.
		/// </summary>
		private RectTransform rectTransform;

		/// <summary>
		/// Starts true so that the SetVisisbleState(false) call in Start registers a change and
		/// really hides the bar.
		/// </summary>
		private bool isVisible = true;
		/// <summary>
		/// Frames left before progress redraws resume after a seek; it counts down only once
		/// isSeeking and isDragging are both false.
		/// </summary>
		private int isSeekWait = 0;
		private int isVisibleWait = VISIBLE_TIME;
		private bool isSeeking = false;
		private bool isDragging = false;
		private bool isFullscreen = false;
		/// <summary>
		/// Set by onPrepareCompleted; until then DoShow snaps the bar into place instead of sliding
		/// it.
		/// </summary>
		private bool isPrepared = false;

		/// <summary>
		/// ToggleFullScreen copies the current screen orientation into this the first time it finds
		/// it Unknown, and restores it when fullscreen is left.
		/// </summary>
		ScreenOrientation orgScreenOrientation;
		
		// ***********************************************************
		// lifecycle
		
		void Start()
		{
			rectTransform = playbackProgress.GetComponent<RectTransform>();
			videoPlayer.seekCompleted += onSeekCompleted;
			videoPlayer.prepareCompleted += onPrepareCompleted;
			videoPlayer.loopPointReached += onLoopPointReached;
			PlayButton.onClick.AddListener(delegate { HandleClick( "play" ); });
			PauseButton.onClick.AddListener(delegate { HandleClick( "pause" ); });
			NextStepButton.onClick.AddListener(delegate { HandleClick( "next" ); });
			PrevStepButton.onClick.AddListener(delegate { HandleClick( "prev" ); });
			FullscreenButton.onClick.AddListener(delegate { HandleClick( "fullscreen" ); });
			FullscreenExitButton.onClick.AddListener(delegate { HandleClick( "fullscreen" ); });
			BigPlayButton.onClick.AddListener(delegate { HandleClick( "play" ); });
			HitAreaButton.onClick.AddListener(delegate { HandleClick( "showControls" ); });
			// Runs DoShow(false), which deactivates the bar and activates HitAreaButton.
			SetVisisbleState(false);
		}
		
		void Update()
		{
			if (isSeekWait > 0 && !isSeeking && !isDragging)
				isSeekWait--;
			
			// A paused or stopped video never counts down, so the controls stay up until playback
			// resumes.
			if (isVisible && videoPlayer.isPrepared && videoPlayer.isPlaying && !isSeeking && isSeekWait == 0) {
				UpdateProgress();
				if (isVisibleWait > 0)
					isVisibleWait--;
				else
					SetVisisbleState(false);
			}
		}
		
		
	

		// ***********************************************************
		// input handling
		
		
		
		public void OnPointerDown(PointerEventData eventData)
		{
			Seek(eventData.position);
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			// Holding isDragging keeps isSeekWait from counting down in the middle of a scrub.
			isDragging = true;
			Seek(eventData.position);
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			videoPlayer.Pause();
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			// Playback resumes when the drag ends, whatever state it was in before the drag.
			videoPlayer.Play();
			isDragging = false;
		}
	
		// ***********************************************************
		// helper methods for controlling state
		
		void SetVisisbleState(bool aVisible)
		{
			// Repeated calls with the same state return early and do not restart the slide
			// animation.
			if (isVisible != aVisible)
			{
				isVisible = aVisible;
				
				if (aVisible)
				{
					UpdateProgress();
					HitAreaButton.gameObject.SetActive(false);
					ResetVisibleTimer();
				}

				// The string form of StartCoroutine is needed for StopCoroutine("DoShow") to
				// cancel a running slide, so two slides never fight over anchoredPosition.
				StopCoroutine("DoShow");
				StartCoroutine("DoShow", isVisible);
			}
		}
		
		void ResetVisibleTimer()
		{
			isVisibleWait = VISIBLE_TIME;
		}
		
		
		
		// ***********************************************************
		// control methods
		
		protected void ToggleFullScreen()
		{
			if (orgScreenOrientation == ScreenOrientation.Unknown)
			{
				orgScreenOrientation = Screen.orientation;
			}

			isFullscreen = !isFullscreen;
			FullscreenButton.gameObject.SetActive(!isFullscreen);
			FullscreenExitButton.gameObject.SetActive(isFullscreen);

			Screen.orientation = (isFullscreen ? ScreenOrientation.Landscape : orgScreenOrientation);
		}
		
		protected IEnumerator DoShow(bool aVisible)
		{
			RectTransform rt = ControlBar;
			// Negative bar height is the off-screen offset: a factor of 1 means hidden, 0 means
			// fully shown.
			float theHeight = -rt.rect.height;
			float theDuration = 0.5f;
			float theStartValue = aVisible ? 1 : 0;
			float theTarget = aVisible ? 0 : 1;
			float theTime = 0f;
			
			rt.gameObject.SetActive(true);
			
			if (isPrepared)
			{
				// Jumps to the opposite end first, so the slide always covers the full distance.
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, aVisible ? theHeight : 0);
				
				while (theTime < theDuration )
				{
					float theFactor = Mathf.SmoothStep(theStartValue, theTarget, Easing.quadOut(theTime / theDuration));
					rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, theHeight * theFactor);
					yield return 0;
					theTime += Time.deltaTime;
				}
			}
			
			// The final snap also covers the unprepared case and any frame overshoot past
			// theDuration.
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, aVisible ? 0 : theHeight);
			if (!aVisible)
			{
				rt.gameObject.SetActive(false);
				HitAreaButton.gameObject.SetActive(true);
			}
		
		}
		
		// ***********************************************************
		// helper methods
		
		
		
		void Seek(Vector2 cursorPosition)
		{
			if (!SeekingEnabled || !videoPlayer.canSetTime)
				return;
			
			Vector2 localCursorPosition;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, cursorPosition, null, out localCursorPosition))
				return;
			
			isSeeking = true;
			isSeekWait = 25;
			
			Rect rect = rectTransform.rect;
			
			// Example: rect.x -100, width 200 and local x 50 give (50+100)/200 = 0.75; for a 120 s
			// video, time becomes 90 s.
			float x = Mathf.Clamp01((localCursorPosition.x - rect.x) / rect.width);
			videoPlayer.time = GetVideoLength() * x;
			UpdateProgress(x);
		}
		
		float GetVideoLength()
		{
			// Example: 3000 frames at 25 fps give 120 s; before preparation the length is 0, so
			// progress shows 0.
			if (videoPlayer.isPrepared)
				return (float)videoPlayer.frameCount / videoPlayer.frameRate;
			else
				return 0;
		}
		
		void UpdateProgress(float aProgressOverride = 0)
		{
			if (playbackProgressBar != null && progressLabel != null)
			{
				float theLength = GetVideoLength();
				// An override of 0 falls back to the player time. Example: time 30 s of 120 s
				// gives 0.25, which scales the bar to a quarter.
				float thePosition = Mathf.Clamp01(aProgressOverride > 0 ? aProgressOverride : ((float) (theLength > 0 ? videoPlayer.time / (float)theLength : 0)));
				
				playbackProgressBar.transform.localScale = new Vector3(thePosition, 1, 1);
				RectTransform rt = playbackProgressBarCircle.transform as RectTransform;
				rt.anchoredPosition = new Vector2(thePosition * playbackProgress.rectTransform.rect.width, rt.anchoredPosition.y);
				
				// Only the Minutes and Seconds components are formatted, so a position of 1:05:30
				// reads 05:30.
				TimeSpan ts = TimeSpan.FromSeconds(thePosition > 0 ? thePosition * theLength : videoPlayer.time);
				string timeLabelText = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
				progressLabel.text = timeLabelText;
			}
		}
		
		// ***********************************************************
		// event handlers
		
		// updates seeking / position finished
		void onSeekCompleted(VideoPlayer aPlayer)
		{
			// Restarting the hide timer keeps the controls up for a full period after scrubbing.
			isSeeking = false;
			ResetVisibleTimer();
		}

		void onLoopPointReached(VideoPlayer aPlayer)
		{
			SetVisisbleState(true);
			// At the end of the video, the play buttons show again and the controls stay visible,
			// because Update only counts down while playing.
			SetPlayState(false);
		}
		
		void onPrepareCompleted(VideoPlayer aPlayer)
		{
			TimeSpan ts = TimeSpan.FromSeconds(GetVideoLength());
			string timeLabelText = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			
			totalTimeLabel.text = timeLabelText;
			
			isPrepared = true;
			
			// Playback starts automatically as soon as the video is prepared.
			SetPlayState(true);
			SetVisisbleState(true);
		}
		
		// ***********************************************************
		// display methods
		
		// plays / pauses the video
		void SetPlayState(bool aPlay)
		{
			PlayButton.gameObject.SetActive(!aPlay);
			PauseButton.gameObject.SetActive(aPlay);
			BigPlayButton.gameObject.SetActive(!aPlay);
			
			if (aPlay)
				videoPlayer.Play();
			else
				videoPlayer.Pause();
		}
		
		// steps back or forward
		void SetStep(float aDirection = 1)
		{
			if (videoPlayer && videoPlayer.isPrepared)
			{
				// Example: at 110 s of 120 s, next gives 125, clamped to 120; at 5 s, prev gives
				// -10, clamped to 0.
				float stepSize = 15;
				
				double newTime = videoPlayer.time + (aDirection * stepSize);
				
				if (newTime < 0)
					newTime = 0;
				if (newTime > GetVideoLength())
					newTime = GetVideoLength();
				
				videoPlayer.time = newTime;
			}
		}
		
		// ***********************************************************
		// event handlers
		
		// handles clicking a control
		void HandleClick(string aId)
		{
			switch(aId) {
			case "play":
				SetPlayState(true);
				break;
				
			case "pause":
				SetPlayState(false);
				break;

			case "next":
				SetStep(1);
				break;
				
			case "prev":
				SetStep(-1);
				break;
				
			case "fullscreen":
				ToggleFullScreen();
				break;
				
			case "showControls":
				SetVisisbleState(true);
				break;

			}
			
			// Every click, including an unknown id, restarts the hide countdown.
			ResetVisibleTimer();
		}
				

    }
}
