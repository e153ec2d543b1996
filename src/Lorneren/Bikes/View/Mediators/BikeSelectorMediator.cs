/*
 * Shows a bike switcher only in the Explore state, in landscape orientation and with no feature
 * open. It fills the switcher with a "MyBike" entry followed by one entry per variant when more
 * than one exists. Changes to state, orientation and feature re-evaluate visibility, while bike
 * changes rebuild the entries and active button as long as the switcher should show. A click loads
 * either MyBike or the variant whose name matches the button.
 */
using System.Collections.Generic;

using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components;

using PureMVC.Interfaces;

namespace Lorneren.Bikes.View.Mediators
{
	public class BikeSelectorMediator : BaseMediator
	{
		public new const string NAME = "BikeSelectorMediator";

		// -----------------------------------------

		public BikeSelector								BikeSelector					{ get { return ViewComponent as BikeSelector; } }

		// -----------------------------------------


		public BikeSelectorMediator (BikeSelector aBikeSelector) : base (NAME, aBikeSelector)
		{}

		// -----------------------------------------

		/// <summary>
		/// Register view delegates
		/// </summary>
		public override void OnRegister ()
		{
			if (BikeSelector == null)
			{
				UnityEngine.Debug.LogWarning ("No BikeSelector assigned.");
				return;
			}

			// The switcher starts hidden, then visibility is evaluated from the current
			// application state.
			BikeSelector.OnClick			= HandleBikeSelected;

			BikeSelector.gameObject.SetActive(false);

			HandleApplicationState (TheApplicationProxy.State);
		}

		public override IEnumerable<string> ListNotificationInterests 
		{
			get 
			{
				return new List <string> 
				{
					"BikeChanged", "HasMyBikeChanged", "IsMyBikeChanged", "LocaleUpdate", "ApplicationStateChanged", "ScreenOrientationChanged", "BikeFeatureChanged"
				};
			}
		}

		public override void HandleNotification (INotification aNotification)
		{
			string theName = aNotification.Name;

			switch (theName)
			{
				case "BikeChanged":
				case "HasMyBikeChanged":
				// Rebuilds only when a bike is loaded and the switcher should be visible.
				case "IsMyBikeChanged":				if (TheBikeProxy.Bike != null && ShouldShow())	{ UpdateData();	UpdateBike(); }	break;

				case "ApplicationStateChanged":		HandleApplicationState((ApplicationState) aNotification.Body);					break;

				case "ScreenOrientationChanged":	
				// Passing false forces the 0.3 s delay, even right after the range select screen.
				case "BikeFeatureChanged":			CheckShowState(false);															break;
			}
		}

		/// <summary>
		/// Handles the application state.
		/// </summary>
		/// <param name="aState">A state.</param>
		protected void	HandleApplicationState	 		(ApplicationState aState, bool aAnimate = true)
		{
			// Visibility is recomputed from the proxies rather than from the passed state.
			CheckShowState();
		}

		private void	CheckShowState					(bool aShowDelay = true)
		{
			ShowView(ShouldShow(), aShowDelay);
		}

		private bool	ShouldShow						()
		{
			return TheApplicationProxy.State == ApplicationState.Explore && TheApplicationProxy.IsLandscapeOrientation() && TheBikeProxy.GetFeature() == null;
		}
		
		private void	ShowView						(bool aShow, bool aShowDelay = true)
		{
			if (aShow)
			{
				// Entries are rebuilt only on the transition from hidden to visible. Show is still
				// called when already visible.
				if (!BikeSelector.IsVisible && TheBikeProxy.Bike != null)
				{
					UpdateData();
					UpdateBike();
				}

				// Delay the show if we just come out of range select screen.
				float theShowDelay		= aShowDelay && TheApplicationProxy.GetLastState() == ApplicationState.RangeSelect ? 1.2f : 0.3f;

				// Fades in over 0.5 s. For example, leaving RangeSelect with the delay allowed
				// waits 1.2 s; every other case waits 0.3 s.
				BikeSelector.Show (0.5f, theShowDelay);
			}
			else
			{
				BikeSelector.Hide (0.3f, 0f);
			}
		}

		/// <summary>
		/// Button IDs are either "MyBike" or a variant name, matching the IDs built in UpdateData.
		/// If names repeat, the first match wins.
		/// </summary>
		private void	HandleBikeSelected				(string aBikeType)
		{
			if (aBikeType == "MyBike")
			{
				// Load my bike.
				SendNotification("LoadBike", "MyBike");
			}
			else
			{
				// Find variant.
				VariantVO theVariant					= new List<VariantVO>(TheProductDataProxy.GetVariants("").Values).Find(v => v.Name == aBikeType);

				if (theVariant != null)
				{
					SendNotification("LoadBike", theVariant.ID);
				}
				else
				{
					UnityEngine.Debug.LogWarning ("Cannot select variant: " + aBikeType);	
				}	
			}
		}

		private void 	UpdateData						()
		{
			// The MyBike entry shows a price only when the current bike is the user's bike. It is
			// enabled only when the model is configurable and the user has a bike for this model.
			List<BikeSelectionVO> theData			= new List<BikeSelectionVO>();
			PricingProxy thePricingProxy 			= Facade.RetrieveProxy("PricingProxy") as PricingProxy;

			// My Bike Option
			theData.Add (new BikeSelectionVO (
				"MyBike", 
				LanguageUtilities.GetText("APP_MODEL_SELECTION_MY_BIKE", "N/A").ToUpper(),
				TheBikeProxy.IsMyBike ? thePricingProxy.GetTotalPriceFormatted(TheBikeProxy.Bike) : "", // Show default price (as some parts have no price)
				TheProductDataProxy.IsModelConfigurable("") && TheBikeProxy.HasMyBike(TheBikeProxy.Bike.Model)
			));

			// New Bike Options
			Dictionary<string, VariantVO> theVariants	= TheProductDataProxy.GetVariants("");

			// Variant entries are added only when there are at least two variants. Prices appear
			// when they are positive and the market is not "en".
			if (theVariants != null && theVariants.Count > 1)
			{
				foreach (KeyValuePair<string, VariantVO> theVariant in theVariants)
				{
					string theVariantName				= theVariant.Value.Name;

					// Only show price for markets other than "en".
					if (theVariant.Value.Price > 0 && TheLocalizationProxy.Market != "en")
					{
						string thePrice 		= LanguageUtilities.GetFormattedPrice(theVariant.Value.Price, true);
						theData.Add 			(new BikeSelectionVO(theVariantName, theVariantName, thePrice, true));
					}
					else
					{
						theData.Add 			(new BikeSelectionVO(theVariantName, theVariantName, "", true));
					}
				}
			}

			BikeSelector.UpdateData (theData);
		}

		private void 	UpdateBike						()
		{
			// Sets the active button to "MyBike" or the variant name, the same IDs UpdateData
			// used. Nothing changes when the bike has no variant.
			VariantVO theVariant				= TheBikeProxy.Bike.Variant;

			if (TheBikeProxy.Bike.Variant != null)
			{
				if (TheBikeProxy.IsMyBike)
				{
					BikeSelector.ActiveButton		= "MyBike";
				}
				else
				{
					BikeSelector.ActiveButton		= theVariant.Name;
				}
			}
		}
	}
}
