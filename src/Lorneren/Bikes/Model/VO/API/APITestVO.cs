/*
 * Serializable data holders filled from API data: onboarding videos with timed content entries,
 * regions, and YouTube playlists and items. The OnBoardingVO constructor starts with an empty
 * Content list and Portrait orientation, so a new VO can take content entries straight away.
 * YoutubePlaylistVO has no constructor, so its Items list stays null until it is assigned.
 * YoutubeItemVO adds video id, URL, duration and publish time to MediaItemVO, and keeps the
 * duration and publish time as strings.
 */
using System;
namespace Lorneren.Bikes.Model.VO.API
{
    [Serializable]
    public class OnBoardingContentVO
    {
        public string Id {
            get;
            set;
        }

        public string Title {
            get;
            set;
        }
        public string Description {
            get;
            set;
        }
        public string TitleLocalized
        {
            get;
            set;
        }
        public string DescriptionLocalized
        {
            get;
            set;
        }
        /// <summary>
        /// Start and End mark the span of a content entry within the onboarding video; the code
        /// does not fix their units.
        /// </summary>
        public float Start {
            get;
            set;
        }
        public float End {
            get;
            set;
        }
    }

    /// <summary>
    /// Onboarding VO
    /// Url에서 가져온데이터를 잠시 담아두는 VO
    /// </summary>
    [Serializable]
    public class OnBoardingVO
    {
        public string Id {
            get;
            set;
        }

        public string VideoUrl {
            get;
            set;
        }

        public OnBoardingOrientation Orientation {
            get;
            set;
        }

        /// <summary>
        /// Portrait is the first member, so it is also the enum's default value, matching what the
        /// constructor sets.
        /// </summary>
        public enum OnBoardingOrientation
        {
            Portrait,
            Landscape
        }

		public System.Collections.Generic.List<OnBoardingContentVO> Content {
            get;
            set;
		}
		public OnBoardingVO()
		{
			Content = new System.Collections.Generic.List<OnBoardingContentVO>();
            Orientation = OnBoardingOrientation.Portrait;
		}
    }
    [Serializable]
    public class RegionVO
    {
        public string Locale
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string AppName
        {
            get;
            set;
        }
    }

    [Serializable]
    public class YoutubeItemVO : MediaItemVO
    {
        public string VideoId
        {
            get;
            set;
        }

        public string VideoUrl
        {
            get;
            set;
        }

        public string VideoDuration
        {
            get;
            set;
        }

        public string PublishedAt
        {
            get;
            set;
        }
    }

    [Serializable]
    public class YoutubePlaylistVO
    {
        public string Id
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Null unless assigned, since this class sets no default.
        /// </summary>
        public System.Collections.Generic.List<YoutubeItemVO> Items
        {
            get;
            set;
        }
    }
}
