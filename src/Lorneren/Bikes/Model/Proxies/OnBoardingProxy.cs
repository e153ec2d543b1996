/*
 * Loads onboarding video entries from a JSON endpoint, keeps them by id, and records in
 * PlayerPrefs which ones have been shown. LoadData empties the dictionary and the Loaded flag,
 * then fetches the JSON. It parses each entry that has a video URL into an OnBoardingVO with its
 * timed content items, sets Loaded and sends "OnBoardingDataLoaded". On failure it logs and
 * requests a network-error panel whose handler quits the app. Lookups made before a load finishes
 * see an empty dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Core.Configuration;
using RSG;
using UnityEngine;

namespace Lorneren.Bikes.Model.Proxies
{
    public class OnBoardingProxy : BaseProxy
    {
        public const string NAME = "OnBoardingProxy";
        public const string ONBOARDING1 = "onboarding1";
        public const string ONBOARDING2 = "onboarding2";
        
        /// <summary>
        /// Joined to an entry id to form the key that marks the entry as shown, e.g. "onboarding1"
        /// gives "ONBOARDING-onboarding1".
        /// </summary>
        private const string PREFS_PREFIX = "ONBOARDING-";

        /// <summary>
        /// Holds entries from the last load, keyed by id; ClearData swaps in a new empty instance
        /// rather than clearing this one.
        /// </summary>
        private Dictionary<string,OnBoardingVO> _OnBoarding = new Dictionary<string, OnBoardingVO>();

        //=============== PUBLIC PROPERTIES ===============

        private bool _Loaded;
        public bool Loaded
        {
            get
            {
                return _Loaded;
            }
        }

        //=============== PUBLIC METHODS ===============

        /// <summary>
        /// Checks whether the OnBoarding info for the given id exists and has not been shown yet
        /// </summary>
        /// <returns><c>true</c>, if on boarding, <c>false</c> otherwise.</returns>
        public bool CanShowOnBoarding(string aId)
        {
			bool output = false;

			// Both checks are needed: an id with no parsed entry gives false even if never shown,
			// and any stored value under the key counts as shown.
			if (!PlayerPrefs.HasKey(PREFS_PREFIX + aId) && _OnBoarding.ContainsKey(aId)) {
				output = true;
			}

            return output;
        }

		/// <summary>
		/// A null id writes nothing; Save flushes the prefs right away so the mark persists even if
		/// the app quits next.
		/// </summary>
		public void SaveOnBoarding(string aId) {
			if (aId == null) return;

			PlayerPrefs.SetInt (PREFS_PREFIX + aId, 1);
            PlayerPrefs.Save();
		}

		/// <summary>
		/// Only the two ids named by the constants are cleared; marks saved for any other id
		/// remain.
		/// </summary>
		public void ResetOnBoarding() {
            PlayerPrefs.DeleteKey(PREFS_PREFIX + ONBOARDING1);
            PlayerPrefs.DeleteKey(PREFS_PREFIX + ONBOARDING2);
		}

        public OnBoardingVO GetOnBoardingById(string aId)
        {
            // A null id throws here because Dictionary rejects null keys; an unknown id returns
            // null.
            if (_OnBoarding.ContainsKey(aId))
            {
                return _OnBoarding[aId];
            }
            return null;
        }

        //=============== PROTECTED METHODS ===============

        //=============== CONSTRUCTOR ===============
        public OnBoardingProxy() : base(NAME)
        {
            
        }

        //=============== EVENT HANDLERS ===============

        //=============== GETTERS |X| SETTERS ===============

        //=============== JSON SERVICE ===============
        public void ClearData()
        {
            _OnBoarding = new Dictionary<string, OnBoardingVO>();
            _Loaded = false;
        }

        public void LoadData()
        {
            // Clearing first keeps Loaded false and lookups empty until the new request resolves.
            ClearData();

            string endpoint = Config.GetEndPoint(Core.Model.Enums.ApiEndpoint.OnBoarding);
            TheJSONProxy.GetJSON(endpoint, true, "onboarding").Then(data =>
            {
                // The response must map "onboarding" to an ArrayList of Hashtables; an exception
                // thrown in this callback rejects the promise and reaches Catch.
                var dataArray = (ArrayList) data["onboarding"];
                ParseData(dataArray);
                // Set only after parsing completes, so a parse exception leaves Loaded false.
                _Loaded = true;
                this.SendNotification("OnBoardingDataLoaded");
            }).Catch(e =>
            {
                Debug.LogError(e);
                // The handler ignores the yes/no answer; any response quits the app.
                this.SendNotification("RequestNotificationPanel", new Core.Model.VO.NotificationRequestVO()
                {
                    NotificationType = Core.Model.Enums.NotificationType.NetworkError,
                    ResponseHandler = yesNo =>
                    {
                        //EXIT APP!!!!
                        Application.Quit();
                    }
                });
            });
        }

        private void ParseData(ArrayList theData)
        {
			if (theData != null)
            {

				foreach (Hashtable item in theData)
                {
                    // A missing id or videoUrl key becomes an empty string.
                    OnBoardingVO onboarding = new OnBoardingVO() { Id = item.ContainsKey("id") ? (string)item["id"] : "", VideoUrl = item.ContainsKey("videoUrl") ? (string)item["videoUrl"] : "" };

                    // Entries without a video URL are logged and skipped, so CanShowOnBoarding
                    // returns false for their ids.
                    if ( !string.IsNullOrEmpty( onboarding.VideoUrl ) ) { 

                        if (item.ContainsKey("orientation")) {
                            string orientation = (string)item["orientation"];
                            // Any value other than exactly "landscape" gives Portrait; with no key
                            // the VO keeps its default orientation.
                            if (orientation == "landscape") {
                                onboarding.Orientation = OnBoardingVO.OnBoardingOrientation.Landscape;
                            }else {
                                onboarding.Orientation = OnBoardingVO.OnBoardingOrientation.Portrait;
                            }
                        }

                        if (item.ContainsKey("content")) {
                            // Missing title, details, start or end fall back to "" or 0;
                            // Convert.ToSingle accepts whatever numeric type the parser produced,
                            // e.g. integer 5 or double 5.5.
                            foreach (Hashtable contentItem in (ArrayList)item["content"]) {
                                OnBoardingContentVO onboardingContent = new OnBoardingContentVO() {
                                    Title = contentItem.ContainsKey("title") ? (string)contentItem["title"] : "",
                                    Description = contentItem.ContainsKey("details") ? (string)contentItem["details"] : "",
                                    Start = contentItem.ContainsKey("start") ? Convert.ToSingle(contentItem["start"]) : 0f,
                                    End = contentItem.ContainsKey("end") ? Convert.ToSingle(contentItem["end"]) : 0f
                                };

                                onboarding.Content.Add(onboardingContent);
                            }
                        }

                        // A duplicate id makes Add throw, which sends the load to Catch while
                        // keeping the entries already added.
                        _OnBoarding.Add(onboarding.Id, onboarding);
                    } else {
                        Debug.Log("Onboarding videoURL is empty for: " + onboarding.Id);
                    }
                }
            }
        }
    }
}
