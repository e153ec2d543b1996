/*
 * Drives the range selection view. On entering the RangeSelect state it rebuilds the item list
 * from the product data's bike ranges and loads a thumbnail for each. After all loads settle, it
 * populates the view and either shows the list or jumps straight back into a stored category or
 * range. Item IDs carry a "RANGE-" or "CATEGORY-" prefix so click names can be told apart. A click
 * stores the stripped ID on the configure proxy and sends RangeCategorySelectedNotification.
 * Entering RangeMenu clears both stored IDs. A closed category while the list is hidden clears the
 * range and runs ShowView again.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Enums;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.View.Mediators
{
	public class RangeSelectMediator : BaseMediator
	{

		#region Constants
		public const string NAME = "RangeSelectMediator";

		/// <summary>
		/// Prefixes are added to IDs when items are built and stripped with Substring when clicked,
		/// so both sides must use the same constants.
		/// </summary>
		private const string CATEGORY_PREFIX = "CATEGORY-";
		private const string RANGE_PREFIX = "RANGE-";

		#endregion


		#region variables

		public RangeSelectView Menu
		{
			get { return ViewComponent as RangeSelectView; }
		}

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                    {
					ApplicationStateChangeNotification,
					RangeCategoryClosedNotification
                    };
            }
        }

		#endregion


		#region Constructors

		public RangeSelectMediator(RangeSelectView aMenu) : base(NAME, aMenu)
		{
		}


		#endregion


		#region IMediator Interface
		public override void OnRegister()
		{
			if(Menu == null)
			{
				Debug.LogWarning("No menu assigned.");
				return;
			}

			Menu.OnClick = HandleButtonClick;
			Menu.Hidden += HandleHidden;
			Menu.Hide(0.0f, 0.0f);

			// The header is optional; when it exists, its text is registered under a fixed key.
			if (Menu.HeaderText != null) 
			{
				SendNotification (RegisterTextNotification, new TextVO ("APP_MENU_RANGE_SELECTION", Menu.HeaderText, true));
			}
		}

        public override void HandleNotification(INotification aNotification)
        {
            string aName = aNotification.Name;

            switch (aName)
            {
				case ApplicationStateChangeNotification:
					HandleApplicationState((ApplicationState)aNotification.Body);
                    break;
				case RangeCategoryClosedNotification:
					HandleCategoryClosed ();
					break;
            }
        }

		#endregion

		/// <summary>
		/// Wraps the texture fetch in a promise that resolves on success and on failure alike. A
		/// missing thumbnail therefore never rejects Promise.All in PopulateView. On failure the
		/// item's Icon is simply not set here.
		/// </summary>
		private IPromise LoadImage(RangeSelectView.RangeSelectItem aItem)
        {
			return new Promise(delegate (Action resolve, Action<Exception> reject)
            {
                TheTexturesProxy.GetTexture(aItem.ImageUrl, TextureType.Thumbnail, false, (float progress) => {
                })
                .Then(delegate (Texture2D texture) {
                    // The sprite covers the whole texture with a centred pivot.
                    aItem.Icon = Sprite.Create ( texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f,0.5f) );
                    resolve.Invoke();
                })
                .Catch(delegate (Exception e)
                {
                    Debug.LogWarning("No media loaded for :" + aItem.ImageUrl);
                    resolve.Invoke();
                }
                );
            });
        }

		#region variables

		protected void PopulateView()
		{
			// A fresh list on each entry keeps repeated visits from piling up duplicate items.
			Menu.MenuItems = new List<RangeSelectView.RangeSelectItem> ();
			Menu.gameObject.SetActive(true);
			// The indicator is tagged with NAME. ShowView hides it with the same tag on both the
			// success and the failure path.
			SendNotification (ShowActivityIndicatorNotification, NAME);

			foreach (BikeRangeVO aRange in TheProductDataProxy.BikeRanges) 
			{
				var item = new RangeSelectView.RangeSelectItem();
				// For example, a range with Id 7 becomes "RANGE-7", and HandleRangeClick turns it
				// back into "7".
				item.ID = RANGE_PREFIX + aRange.Id;
				item.Label = aRange.Name;
				item.ImageUrl = aRange.AppCarouselImageUrl;
				Menu.MenuItems.Add(item);
			}

            List<IPromise> promises = new List<IPromise>();

			Menu.MenuItems.ForEach (delegate(RangeSelectView.RangeSelectItem item) {
				promises.Add(LoadImage(item));
			});

            // The list is shown only after every thumbnail request has settled. Catch still calls
            // ShowView, so the indicator is always hidden.
            Promise.All (promises)
			.Then (delegate () 
			{
				ShowView();
			})
			.Catch (delegate (Exception e) 
			{
				ShowView();
                Debug.LogWarning(e.Message);
			});			
		}

        /// <summary>
        /// Precedence is category, then range, then list. A stored category is re-sent as if
        /// clicked, and a stored range re-sends the selection notification. In both cases the menu
        /// itself is not shown.
        /// </summary>
        protected void ShowView()
        {
			SendNotification (HideActivityIndicatorNotification, NAME);
			Menu.Populate();

			if (TheConfigureProxy.CurrentCategoryID != null) 
			{
				HandleCategoryClick(CATEGORY_PREFIX + TheConfigureProxy.CurrentCategoryID, true);
			} 
			else if (TheConfigureProxy.CurrentRangeID != null)
			{   
				SendNotification(RangeCategorySelectedNotification, true);	
			}
			else
			{
				Menu.Show(0.5f, 0.3f);
			}
        }

        protected void HandleApplicationState(ApplicationState aState, bool aAnimate = true)
        {
            bool isRangeSelectState = aState == ApplicationState.RangeSelect;

			// Clearing on RangeMenu makes the next RangeSelect entry show the plain list instead
			// of jumping back into a previous choice.
			if (aState == ApplicationState.RangeMenu) 
			{
				TheConfigureProxy.CurrentRangeID = null;
				TheConfigureProxy.CurrentCategoryID = null;
			}

            if (Menu != null)
            {
                if (aAnimate)
                {
					if (isRangeSelectState)
                    {
                        PopulateView();
                    }
                    else
                    {
                        Menu.Hide(0.3f, 0.0f);
                    }
                }
                else
                {
					if (isRangeSelectState)
                    {
                        Menu.Show();
                    }
                    else
                    {
                        Menu.Hide();
                    }
                }
            }
        }		
		
		/// <summary>
		/// Acts only while the list is hidden and a range is stored. After the range is cleared,
		/// ShowView reopens a still-stored category, or else shows the list.
		/// </summary>
		protected void HandleCategoryClosed()
		{
			if (!Menu.Visible && TheConfigureProxy.CurrentRangeID != null) 
			{
				TheConfigureProxy.CurrentRangeID = null;
				ShowView ();
			}
		}

		private void HandleHidden(System.Object aSender, System.EventArgs aEventArgs)
        {
			if (Menu == null)
            {
				return;
			}

			Menu.Dispose();
		}

		/// <summary>
		/// "BackToRangeButton" exits early. Both prefix checks then run, and IndexOf matches a
		/// prefix anywhere in the name: "RANGE-3" goes to HandleRangeClick and "CATEGORY-5" goes to
		/// HandleCategoryClick.
		/// </summary>
		private void HandleButtonClick(string aName)
		{
			LinksProxy theLinksProxy = (LinksProxy)Facade.RetrieveProxy(LinksProxy.NAME);

			if (aName == "BackToRangeButton")
            {
				AnalyticsProxy.TrackEvent (AnalyticsProxy.CategoryRange, AnalyticsProxy.LabelMenu, AnalyticsProxy.GetVariantName (null));
				SendNotification (SetApplicationStateNotification, ApplicationState.RangeMenu);
				return;
			}

			if (aName.IndexOf (RANGE_PREFIX) != -1) 
			{
				HandleRangeClick (aName);
			}

			if (aName.IndexOf (CATEGORY_PREFIX) != -1) 
			{
				HandleCategoryClick (aName);
			} 
		}

		private void HandleRangeClick(string aName, bool aAnimate = true)
		{            
			string aRangeId = aName.Substring (RANGE_PREFIX.Length);
			TheConfigureProxy.CurrentRangeID = aRangeId;
			// The animate flag travels as the notification body.
			SendNotification (RangeCategorySelectedNotification, aAnimate);
		}

		private void HandleCategoryClick(string aName, bool aAnimate = true)
		{
			string aCategoryId = aName.Substring (CATEGORY_PREFIX.Length);
			TheConfigureProxy.CurrentCategoryID = aCategoryId;
			SendNotification (RangeCategorySelectedNotification, aAnimate);
		}

		#endregion
	}
}
