/*
 * A popup that holds the filter menu, filter list and price filter, and slides its Popup panel up
 * and down with a coroutine. Show activates the object, runs the base Show and starts the
 * slide-in. Hide starts only the slide-out, and the base Hide runs once that slide ends. isVisible
 * records the requested state, so a repeated request for the same state does nothing. isAnimating
 * makes the filter menu's close button ignore clicks while it is set. When hiding completes, the
 * list and the price filter are disposed.
 */
using System.Collections;
using System.Collections.Generic;
using Lorneren.Bikes.Model;
using Alsanex.UnityLib;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;
using Lorneren.Bikes.Model.Enums;
using Alsanex.UnityLib.Animation;

namespace Lorneren.Bikes.View.Components
{
	public class AccessoryCataloguePopupView:BaseFadeTransitionBehavior
	{
		//=====================================//
		//  PUBLIC VARIABLES & ACCESSORS
		//=====================================//

		public AccessoryCatalogueFilterMenuView FilterMenu;

		public AccessoryCatalogueFilterListView FilterList;

		public AccessoryCataloguePriceFilterView PriceFilter;

		public Button ViewItemsButton;

		public Text ViewItemsText;

		public GameObject Popup;

		//=====================================//
		//  PRIVATE VARIABLES & ACCESSORS
		//=====================================//

		private bool isVisible = false;

		/// <summary>
		/// Set by Show and Hide. Cleared in SetPopupVisible, which runs at the end of a slide-in or
		/// at the start of a slide-out.
		/// </summary>
		private bool isAnimating = false;
		
		//=====================================//
		//  OVERRIDE METHODS
		//=====================================//

		protected override void Start()
		{
			base.Start();

			// The filter menu's close button ends up in OnCloseFilter, which respects isAnimating.
			FilterMenu.OnCloseClick = OnCloseFilter;
		}

		public void Populate()
		{

		}

		public void Dispose()
		{
			FilterMenu.Dispose();
			FilterList.Dispose();
			PriceFilter.Dispose();

			gameObject.SetActive(false);
			_IsVisible = false;
		}

		public override void Show(float aDuration = 0.2F, float aStartDelay = 0)
		{
			if (!isVisible)
			{
				isAnimating = true;
			}

			gameObject.SetActive(true);
			base.Show(aDuration, aStartDelay);

			SetVisisbleState(true);
		}
		
		public override void Hide(float aDuration = 0.2F, float aEndDelay = 0)
		{
			isAnimating = true;

			SetVisisbleState(false);
		}
		//=====================================//
		//  PRIVATE METHODS
		//=====================================//

		private void SetVisisbleState(bool aVisible)
		{
			// A request for the current state does nothing, so a second Show does not restart the
			// slide.
			if (isVisible != aVisible)
			{
				isVisible = aVisible;

				if (aVisible == false)
				{
					// On hide, the view-items button is hidden and isAnimating is cleared before
					// the slide-out starts. This call also calls FilterMenu.Show.
					SetPopupVisible(false);
				}

				// Starting by name is what lets StopCoroutine(string) find the previous run and
				// cancel it before the new one starts.
				StopCoroutine("DoShow");
				StartCoroutine("DoShow", isVisible);
			}		
		}

		private void SetPopupVisible(bool aVisible)
		{
			isAnimating = false;

			ViewItemsButton.gameObject.SetActive(aVisible);

			FilterMenu.Show(0.2f, 0);
		}

		//=====================================//
		//  PROTECTED METHODS
		//=====================================//

		protected void OnCloseFilter()
		{
			if (isAnimating)
			{
				return;
			}

			Hide(0.2f, 0);
		}

		protected void OnViewItems()
		{
			// Goes through the same isAnimating guard as the close button.
			OnCloseFilter();
		}

		protected override void OnHideComplete()
		{
			// The filter menu is not disposed here. Only the list and the price filter are cleared
			// after a hide.
			base.OnHideComplete();

			FilterList.Dispose();
			PriceFilter.Dispose();
		}

		protected IEnumerator DoShow(bool aVisible)
		{
			RectTransform rt = Popup.transform as RectTransform;
			// A negative height places the panel fully below its resting position.
			float theHeight = -rt.rect.height;

			float theDuration = .25f;

			bool isIntro;
			float theStartValue;
			float theTarget;

			isIntro = aVisible;
			// Slide-in runs the factor from 1 to 0 and slide-out from 0 to 1. The y position is
			// height times the factor.
			theStartValue = isIntro ? 1.0f : 0.0f;
			theTarget = isIntro ? 0.0f : 1.0f;

			float theTime = 0;
			
			rt.gameObject.SetActive(true);

			// Example with a 300-high panel: a show starts at -300 and ends at 0, and a hide
			// starts at 0 and ends at -300.
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, aVisible == true ? theHeight : 0);

			if (aVisible)
			{
				yield return new WaitForSeconds(.1f);
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
			
			while (theTime < theDuration)
			{
				// The quadOut-eased time drives SmoothStep across the 0.25 s run.
				float theValue = Mathf.SmoothStep(theStartValue, theTarget, Easing.quadOut(theTime / theDuration));
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, theHeight * theValue);

				yield return null;
				
				theTime = theTime + Time.deltaTime;
			}
		  
			// Snaps to the exact end position, since the last frame can stop short of it.
			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, aVisible == true ? 0 : theHeight);  

			if(!aVisible)
				base.Hide(0.2f, 0);  
			else
				SetPopupVisible(true);
		}
	}
}
