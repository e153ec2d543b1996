/*
 * Drives a slider of bike features that is visible only in the Explore state with landscape
 * orientation. The feature list is loaded from the bike proxy into _Features on register, and
 * again on bike changes that happen outside the configure states. The slider has one more slot
 * than there are features, with slot 0 meaning no feature. Moving the slider sends
 * SelectBikeFeature with the chosen feature's ID, and a BikeFeatureChanged notification moves the
 * slider to the matching slot and logs an analytics event.
 */
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components;
using Alsanex.UnityLib.UI;
using PureMVC.Interfaces;
using UnityEngine;

namespace Lorneren.Bikes.View.Mediators
{
	public class FeatureSliderMediator : BaseMediator
	{
		public new const string NAME = "FeatureSliderMediator";
		/// <summary>
		/// Set by ResetFeatures. ShowView and HandleBikeFeatureChanged read it without a null
		/// check, so ResetFeatures has to run first, as OnRegister does.
		/// </summary>
		List<FeatureVO> _Features;

		public FeatureSlider FeatureSlider { get { return ViewComponent as FeatureSlider; } }
		
		public override IEnumerable<string> ListNotificationInterests { get { return new List<string> { "BikeChanged", "BikeFeatureChanged", "ApplicationStateChanged", "ScreenOrientationChanged" }; } }

		//------------------------------------
		//______________________________
		public FeatureSliderMediator(FeatureSlider aFeatureSlider) : base(NAME, aFeatureSlider) { }

		//------------------------------------
		//______________________________
		public override void OnRegister()
		{
			if(FeatureSlider == null)
			{
				Debug.LogWarning("No FeatureSlider assigned.");
				return;
			}

			FeatureSlider.ItemSelected = HandleItemSelected;
			FeatureSlider.Initialize();
			// The slider starts inactive until CheckShowState decides to show it.
			FeatureSlider.gameObject.SetActive(false);
			ResetFeatures();
			SendNotification("RegisterText", new TextVO("APP_MODEL_SELECTION_EXPLORE_FEATURES", FeatureSlider.TextElement, true));
		}

		public override void OnRemove()
		{
			if (FeatureSlider != null)
			{
				FeatureSlider.ItemSelected = null;
			}
		}

		//------------------------------------
		//______________________________
		public override void HandleNotification(INotification aNotification)
		{
			switch(aNotification.Name)
			{
				case "BikeChanged":
					// Bike changes inside the configure states keep the current feature list.
					if(!ApplicationProxy.IsConfigState(TheApplicationProxy.State))
					{
						ResetFeatures();
					}
					break;

				case "BikeFeatureChanged":
					HandleBikeFeatureChanged(aNotification.Body as string);
					break;

				case "ApplicationStateChanged":
					HandleApplicationState((ApplicationState)aNotification.Body);
					break;

				case "ScreenOrientationChanged":
					CheckShowState();
					break;
			}
		}

		//------------------------------------
		//______________________________
		protected void HandleApplicationState(ApplicationState aState, bool aAnimate = true)
		{
			CheckShowState();
		}

		private void CheckShowState()
		{
			ShowView(TheApplicationProxy.State == ApplicationState.Explore && TheApplicationProxy.IsLandscapeOrientation());
		}

		//------------------------------------
		//______________________________
		void ShowView(bool aShow)
		{
			// The slider is shown only when there is at least one feature. Showing it moves it to
			// slot 0 at once and clears any selected feature.
			if (aShow && _Features.Count > 0)
			{
				FeatureSlider.State = FeatureSlider.ComponentState.Active;
				FeatureSlider.TextElement.GetComponent<BaseFadeTransitionBehavior>().Show(0,0);
				FeatureSlider.SetSliderPosition(0, 0); // Cleanup
				SendNotification("SelectBikeFeature", null); // Cleanup
			}
			else
			{
				// Clearing the feature only when leaving Active avoids resending it on repeated
				// hides.
				if (FeatureSlider.State == FeatureSlider.ComponentState.Active)
				{
					SendNotification("SelectBikeFeature", null);
				}

				FeatureSlider.State = FeatureSlider.ComponentState.Hidden;
			}
		}

		//------------------------------------
		//______________________________
		void HandleItemSelected(int aItemIndex)
		{
			if (TheApplicationProxy.State == ApplicationState.Explore)
			{
				// Slot 0 is the no-feature position. With 3 features, slot 2 maps to _Features[1],
				// and slot 0 gives index -1, so the ID sent is null.
				var index = aItemIndex - 1;
				var id = (_Features != null && index >= 0 && index < _Features.Count) ? _Features[index].Id : null;

				FeatureSlider.TextElement.GetComponent<BaseFadeTransitionBehavior>().Hide(0.3f, 0);
				SendNotification("SelectBikeFeature", id);
			}
		}

		//------------------------------------
		//______________________________
		void HandleBikeFeatureChanged(string aId)
		{
			if(TheApplicationProxy.State == ApplicationState.Explore)
			{
				// Move the slider
				var index = _Features.FindIndex(aFeature => aFeature.Id == aId) + 1;
				// FindIndex returns -1 for an unknown or null ID, which maps to slot 0. A feature
				// found at index 2 maps to slot 3.
				FeatureSlider.SetSliderPosition(index, 0.25f);

				// Track USP change event
				AnalyticsProxy.TrackEvent("Configurator", "SelectUSP", AnalyticsProxy.GetVariantName(null) + " | " + index);
			}
		}

		void ResetFeatures()
		{
			_Features = TheBikeProxy.GetFeatures("");
			if(_Features.Count > 0)
			{
				// One extra slot holds the no-feature position: 3 features make 4 slots.
				FeatureSlider.NumItems = _Features.Count + 1;
				FeatureSlider.SetSliderPosition(0, 0.5f);
				SendNotification("SelectBikeFeature", null);
			}
			else
			{
				FeatureSlider.State = FeatureSlider.ComponentState.Hidden;
			}
		}
	}
}
