/*
 * Fetches a YouTube video-info response and turns its streamingData formats into a
 * YoutubeStreamInfo, with one format entry per listed format. GetYoutubeStreamInfo builds the
 * request URL and loads it through Loader.Get. It URL-unescapes the body, keeps the text from the
 * first '{' to the last '}', writes that slice to youtube-data.json under persistentDataPath, then
 * decodes it with MiniJSON and passes the Hashtable to ParseInfo. Load errors and undecodable JSON
 * resolve the promise with null instead of rejecting it, so callers must check for null.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Alsanex.UnityLib.Utilities.Loading;
using Alsanex.UnityLib.Utilities.Parsers;

using RSG;

namespace Alsanex.UnityLib.Video
{
	public class YoutubeClient
	{
		public IPromise<YoutubeClient.YoutubeStreamInfo> GetYoutubeStreamInfo(string aVideoId)
		{
			return new Promise<YoutubeClient.YoutubeStreamInfo>(
				
				(resolve, reject) =>
				{
					string url = GetYoutubeVideoInfoUrl(aVideoId);

					Loader.Get(url)
						.Then((str) =>
						{
							str = WWW.UnEscapeURL(str);

							int theFirstCurlyIndex = str.IndexOf("{");
							int theLastCurlyIndex = str.LastIndexOf("}");

							// Keeps both braces. Example: "x={a}y" has first index 2 and last
							// index 4, so the length is 3 and the result is "{a}".
							str = str.Substring(theFirstCurlyIndex, theLastCurlyIndex - theFirstCurlyIndex + 1);
							File.WriteAllText(Application.persistentDataPath + Path.DirectorySeparatorChar + "youtube-data.json", str);

							Hashtable theData = (Hashtable)MiniJSON.jsonDecode(str);

							if (theData != null)
							{
								YoutubeClient.YoutubeStreamInfo theFormats = ParseInfo(theData, aVideoId);
								resolve(theFormats);
							}
							else
							{
								resolve(null);
							}

						})
						.Catch((e) =>
						{
							Debug.LogError("GetYoutubeStreamInfo:: error loading info: " + url + " error: " + e.Message);
							// The error is logged and swallowed; downstream code sees the same
							// null as a decode failure.
							resolve(null);
						});
				});
		}

		/// <summary>
		/// Missing streamingData or formats leaves an empty list, and each absent field defaults to
		/// "" or 0; expiresInSeconds is not filled here.
		/// </summary>
		protected YoutubeClient.YoutubeStreamInfo ParseInfo(Hashtable aData, string aVideoId)
		{
			YoutubeClient.YoutubeStreamInfo theInfo = new YoutubeClient.YoutubeStreamInfo();
			theInfo.videoId = aVideoId;
			theInfo.formats = new List<YoutubeClient.YoutubeStreamInfoFormat>();

			if (aData.ContainsKey("streamingData"))
			{
				Hashtable theStreamingData = aData["streamingData"] as Hashtable;

				if (theStreamingData.ContainsKey("formats"))
				{
					ArrayList theFormats = theStreamingData["formats"] as ArrayList;

					for (int i = 0; i < theFormats.Count; i++)
					{
						Hashtable theFormatData = theFormats[i] as Hashtable;

						YoutubeClient.YoutubeStreamInfoFormat theFormat = new YoutubeClient.YoutubeStreamInfoFormat();
						theFormat.url = (theFormatData.ContainsKey("url")) ? UnencodeUrl((string)theFormatData["url"]) : "";
						theFormat.contentLength = (theFormatData.ContainsKey("contentLength")) ? (string)theFormatData["contentLength"] : "";
						theFormat.quality = (theFormatData.ContainsKey("quality")) ? (string)theFormatData["quality"] : "";
						// Convert.ToInt32 accepts whatever numeric object the JSON decoder
						// produced for the value.
						theFormat.width = (theFormatData.ContainsKey("width")) ? Convert.ToInt32(theFormatData["width"]) : 0;
						theFormat.height = (theFormatData.ContainsKey("height")) ? Convert.ToInt32(theFormatData["height"]) : 0;

						theInfo.formats.Add(theFormat);
					}
				}
			}

			return theInfo;
		}

		/// <summary>
		/// aEl defaults to "embedded", and eurl is itself URL-escaped because it is nested inside
		/// the query string.
		/// </summary>
		protected string GetYoutubeVideoInfoUrl(string aVideoId, string aEl = "embedded")
		{
			string theEurl = WWW.EscapeURL("https://youtube.googleapis.com/v/" + aVideoId);
			return "https://www.youtube.com/get_video_info?video_id=" + aVideoId + "&el=" + aEl + "&eurl=" + theEurl + "&hl=en";
		}

		protected string UnencodeUrl(string aURL)
		{
			// "%25" is replaced last so that "%253F" becomes "%3F" and is not turned into "?".
			return aURL.Replace("%3F", "?").Replace("&#x0026;", "&").Replace("%25", "%");
		}

		public class YoutubeStreamInfo
		{
			public string videoId;
			public string expiresInSeconds;
			public List<YoutubeClient.YoutubeStreamInfoFormat> formats;
		}

		public class YoutubeStreamInfoFormat
		{
			public string url;
			public string contentLength;
			public int width;
			public int height;
			public string quality;
		}
	}
}
