/*
 * Switches the current bike to the variant type named in the notification body, keeping the
 * current colour when the new variant offers it. The active type is "MyBike" whenever the proxy
 * flags it, and otherwise the current bike's variant ID. Requesting the active type does nothing.
 * "MyBike" goes to PrepareMyBike, with ClearMyBike when that fails, and returns before any lookup.
 * Other types resolve through GetVariant, which falls back to the default variant, and GetColor,
 * which falls back to the variant's default colour. Only when both are found is the bike set and
 * VariantChanged sent.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies.ProductData;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.Bikes.Model.Proxies.Analytics;

namespace Lorneren.Bikes.Controller.Commands.Configuration 
{
	/// <summary>
	/// Selects a bike variant by the variant type, will load associated data/model
	/// </summary>
	/// 
	public class SelectVariantCommand : SimpleCommand
	{
		public override void Execute(INotification notification) 
		{
			// bikeProxy
			BikeProxy bikeProxy = (BikeProxy)Facade.RetrieveProxy(BikeProxy.NAME);

			// variant Type that we need to load
			string aType = (string)notification.Body; 

			BikeVO theCurrentBike = bikeProxy.Bike;

			// An empty string when there is no bike, so any requested type counts as a change.
			string theActiveType = theCurrentBike != null 
				? theCurrentBike.Variant.ID
				: "";

			if( bikeProxy.IsMyBike )
			{
				theActiveType = "MyBike";
			}

			if (aType != theActiveType)
			{
				// special case for "MyBike"
				if( aType == "MyBike" )
				{
					// find the variant needed
					if( !bikeProxy.PrepareMyBike() )
					{
						// not found so bail
						bikeProxy.ClearMyBike();
					}

					// The label records the move as "previous | requested".
					AnalyticsProxy.TrackEvent("Configurator", "SelectVariant", theActiveType + " | " + aType);

					return;
				}

				VariantVO theVariant = GetVariant( aType );
				
				if (theVariant != null)
				{
					AnalyticsProxy.TrackEvent("Configurator", "SelectVariant", theVariant.ID);

					ColorMapVO theColor = GetColor(theVariant, 
					                               (theCurrentBike != null) ? theCurrentBike.Color.ID : null);
					
					if (theColor != null)
					{
						bikeProxy.SetBike(new global::Lorneren.Bikes.Model.VO.BikeVO(theVariant, theColor), false);

						SendNotification("VariantChanged", theVariant);
					}
					else
					{
						Debug.LogWarning ("No valid color found for bike type: " + aType);
					}
				}
			}
		}
		
		private VariantVO GetVariant( string aType )
		{
			ProductDataProxy productDataProxy = (ProductDataProxy)Facade.RetrieveProxy(ProductDataProxy.NAME);
			LocalizationProxy localizationProxy = 
				(LocalizationProxy)Facade.RetrieveProxy(LocalizationProxy.NAME);
			
			VariantVO theVariant = productDataProxy.GetVariant( aType );

			// A missing or invalid requested variant falls back to the default variant.
			if (theVariant == null || !productDataProxy.IsVariantValid(theVariant))
			{
				theVariant = productDataProxy.GetDefaultVariant("");
			}
			
			// Reached only when the default variant is missing too; the market is forced to "en"
			// and the caller skips the switch.
			if( theVariant == null )
			{
				localizationProxy.Market = "en";
				
				Debug.LogWarning("No Variant found for market : " + localizationProxy.Market);

				return null;
			}

			return theVariant;
		}

		private ColorMapVO GetColor( VariantVO aVariant, string aCurrentColorID )
		{
			ProductDataProxy productDataProxy = (ProductDataProxy)Facade.RetrieveProxy(ProductDataProxy.NAME);
			
			// A null colour id skips the lookup. Example: switching variants keeps "matt_red" only
			// if GetColor finds it for the new variant ID and it passes IsColorValid; otherwise
			// the variant default is used.
			ColorMapVO theColor = ( aCurrentColorID != null) 
				? productDataProxy.GetColor( aCurrentColorID, aVariant.ID ) 
					: null;

			if (theColor == null || !productDataProxy.IsColorValid(theColor))
			{
				theColor = productDataProxy.GetDefaultColor( aVariant );
			}
		
			return theColor;
		}
	}

}
