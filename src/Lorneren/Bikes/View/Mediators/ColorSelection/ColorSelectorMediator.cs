/*
 * Mediator that links the colour selector view to the current bike and its product data. On
 * registration it wires the selection callback, hides the view and registers its heading text. A
 * state change to Configurator or ConfigureColor shows the view and refreshes it, and any other
 * state hides it; BikeChanged refreshes it only while it is visible. ModelChanged first loads an
 * icon for every colour of the model and then refreshes. A colour pick is logged to analytics and
 * sent on as a SetColor notification.
 */
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using RSG;
using UnityEngine;
using System.Collections.Generic;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Components.Configuration;
using Lorneren.Bikes.Model.VO;



namespace Lorneren.Bikes.View.Mediators.ColorSelection
{
	public class ColorSelectorMediator : BaseMediator
	{
		public new const string NAME = "ColorSelectorMediator";

		/// <summary>
		/// Null when the registered view component is not a ColorSelectorView.
		/// </summary>
		public ColorSelectorView ColorSelector { get { return ViewComponent as ColorSelectorView; } }
		
		public override IEnumerable<string> ListNotificationInterests
		{
			get { return new List<string> { "ApplicationStateChanged", "BikeChanged", "LocaleUpdate", "ModelChanged" }; }
		}

		public ColorSelectorMediator(ColorSelectorView aColorSelector) : this(NAME, aColorSelector)
		{
		}

		public ColorSelectorMediator(string aName, ColorSelectorView aColorSelector) : base(aName, aColorSelector)
		{
		}
		
		public override void OnRegister()
		{
			// With no view, registration stops before the callback is wired and before the view is
			// hidden.
			if (ColorSelector == null)
			{
				Debug.LogWarning("No ColorSelector assigned.");
				return;
			}

			ColorSelector.ColorSelected = HandleColorSelected;
		
			ColorSelector.Hide(0);
			// Registers the view's text under this key through a RegisterText notification.
			SendNotification(Bikes.Controller.Notifications.RegisterText, new Model.VO.TextVO("APP_CONFIGURATION_COLOUR", ColorSelector.selectText));
		}
		

		public override void HandleNotification(INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case Controller.Notifications.ApplicationStateChanged:
					HandleApplicationState((ApplicationState) aNotification.Body);
					break;

				case Controller.Notifications.BikeChanged:
					// A hidden selector isn't updated here; it is updated when the application
					// state shows it.
					if (TheBikeProxy.Bike != null && ColorSelector.Visible)
					{
						UpdateViewComponent(true);
					}
					break;
				
				case Controller.Notifications.ModelChanged:
					if (TheBikeProxy.Bike != null)
					{
						UpdateViewColourItems();
					}
					break;
			}
		}

		private void UpdateViewColourItems()
		{
			// One promise per colour, each resolved once that colour's icon has arrived.
			List<IPromise> promises = new List<IPromise>();
			List<ColorItemVO> items = new List<ColorItemVO>();

			var colours = TheProductDataProxy.GetColoursByModel ("");

			ColorsProxy theColors = Facade.RetrieveProxy (ColorsProxy.NAME) as ColorsProxy;

			colours.ForEach (delegate(ColorMapVO colour) 
			{
				// Icons can arrive in any order, so items follows completion order rather than the
				// order of the colour list.
				promises.Add(new Promise(delegate(System.Action resolve, System.Action<System.Exception> reject) 
					{
						
						// The icon promise has no rejection path: a failed icon resolves with no
						// sprite, so Promise.All still completes.
						theColors.GetSpriteByID(colour.ID, colour.VariantID).Then((Sprite icon) => 
							{
								ColorItemVO vo = new ColorItemVO ()
								{
									ColorID = colour.ID,
									Variant = colour.VariantID,
									Image = icon
								};
								items.Add (vo);
								resolve();
							});
						
					}));
			});

			//All promises are done and now we can update the colours.
			Promise.All(promises).Then(delegate 
			{
				// Runs only after every icon promise has resolved; the list is then set and the
				// prices and active colour are re-applied with animation.
				ColorSelector.SetAllColours(items);
				UpdateViewComponent(true);
			});
		}

		#region Configuration Selection

		void HandleApplicationState(ApplicationState aState)
		{
			if (ColorSelector != null)
			{
				// Both configurator states show the selector, and its initial sync is not
				// animated.
				if (aState == ApplicationState.Configurator || aState == ApplicationState.ConfigureColor)
				{
					ColorSelector.Show(0.3f);
					UpdateViewComponent(false);
				}
				else
				{
					ColorSelector.Hide(0.3f);
				}
			}
		}

		void HandleColorSelected(string aID)
		{
			// The analytics label is the variant name and the colour ID joined by " | ".
			AnalyticsProxy.TrackEvent(
				AnalyticsProxy.CATEGORY_CONFIGURATOR, 
				"SelectColour", 
				AnalyticsProxy.GetVariantName(null) + " | " + aID);

			// The mediator does not change the bike itself; the chosen ID is only sent in a
			// SetColor notification.
			SendNotification(Bikes.Controller.Notifications.SetColor, aID);
		}

		#endregion

		#region Component Updates

		void UpdateViewComponent(bool aDoAnimate)
		{
			// Maps colour ID to formatted price; Dictionary.Add throws if the same colour ID comes
			// twice.
			Dictionary<string, string> theColorsAndPrices = new Dictionary<string, string> ();

			TheProductDataProxy.GetValidColorsByVariant (null).ForEach (delegate(ColorMapVO aColor) 
				{
					theColorsAndPrices.Add(aColor.ID, Model.LanguageUtilities.GetFormattedPrice(aColor.Price));
				});

			// Prices are set before the active colour is marked, and both are keyed by the current
			// variant ID.
			ColorSelector.SetVariantColours(theColorsAndPrices, TheBikeProxy.Bike.Variant.ID);
			ColorSelector.SetActiveColour(TheBikeProxy.Bike.Variant.ID, TheBikeProxy.Bike.Color.ID, aDoAnimate);
		}
		

		#endregion
	}
}
