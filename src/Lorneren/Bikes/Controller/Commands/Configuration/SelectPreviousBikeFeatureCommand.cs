/*
 * Moves the selected feature back one entry in GetFeatures(""). Stepping back from the first entry
 * clears the selection to null, and with nothing selected the command does nothing.
 */
using Lorneren.Bikes.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Configuration 
{
	public class SelectPreviousBikeFeatureCommand : SimpleCommand 
	{
		public override void  Execute( INotification aNote )
		{
			BikeProxy bikeProxy = (BikeProxy)Facade.RetrieveProxy( BikeProxy.NAME );
			
			System.Collections.Generic.List<Lorneren.Bikes.Model.VO.FeatureVO>featureList = bikeProxy.GetFeatures("");
			
			if( featureList != null && featureList.Count > 0 )
			{
				string currentId = bikeProxy.BikeFeature;
				
				if (!string.IsNullOrEmpty( currentId ))
				{
					int index = featureList.FindIndex( delegate(Lorneren.Bikes.Model.VO.FeatureVO aFeature) 
					                                  { 
										                     return aFeature.Id == currentId; 
					                  				  } );
					                  
					// Example: index 2 becomes 1. Index 0, or an id that is not found (-1),
					// becomes negative, so the selection clears.
					index --;
					
					if (index >= 0)
					{
						bikeProxy.BikeFeature = featureList[index].Id;
					}
					else
					{
						// no selection
						bikeProxy.BikeFeature = null;
					}
				}
			}
		}
	}
}
