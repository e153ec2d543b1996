using UnityEngine;
using UnityEngine.Video;

namespace Alsanex.UnityLib.Video
{
	/// <summary>
	/// Plays a YouTube video on the VideoPlayer of its object: setting YoutubeId looks up the
	/// stream formats and plays the tallest one that has a url.
	/// </summary>
	[RequireComponent(typeof(VideoPlayer))]
	public class YoutubePlayer : MonoBehaviour
	{
		private string _YoutubeId;

		public string YoutubeId
		{
			set
			{
				_YoutubeId = value;
				new YoutubeClient().GetYoutubeStreamInfo(value).Then(aInfo => HandleStreamInfo(value, aInfo));
			}
		}

		/// <summary>
		/// Stops playback; an answer still on its way for the current id is ignored afterwards.
		/// </summary>
		public void Dispose()
		{
			_YoutubeId = null;
			GetComponent<VideoPlayer>().Stop();
		}

		private void HandleStreamInfo(string aVideoId, YoutubeClient.YoutubeStreamInfo aInfo)
		{
			// An answer for an id that is no longer wanted (changed or disposed) is dropped.
			if (aVideoId != _YoutubeId)
				return;

			YoutubeClient.YoutubeStreamInfoFormat theBest = null;
			if (aInfo != null)
			{
				foreach (var theFormat in aInfo.formats)
				{
					if (!string.IsNullOrEmpty(theFormat.url) && (theBest == null || theFormat.height > theBest.height))
						theBest = theFormat;
				}
			}

			if (theBest == null)
			{
				Debug.LogWarning("YoutubePlayer:: no playable stream for video " + aVideoId);
				return;
			}

			VideoPlayer thePlayer = GetComponent<VideoPlayer>();
			thePlayer.source = VideoSource.Url;
			thePlayer.url = theBest.url;
			thePlayer.Play();
		}
	}
}
