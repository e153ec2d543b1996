/*
 * Advances the bike proxy's selected feature to the next entry of GetFeatures(""). With no
 * selection it picks the first feature, and on the last feature it leaves the selection unchanged.
 */
using Lorneren.Bikes.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.Bikes.Controller.Commands.Configuration 
{
	public class SelectNextBikeFeatureCommand : SimpleCommand 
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
					                  
					// An id that is not in the list gives -1, so the increment selects the first
					// feature. Example: index 2 of 3 becomes 3 and nothing is set.
					index ++;
					
					if (index < featureList.Count)
					{
						bikeProxy.BikeFeature = featureList[index].Id;
					}
				}
				else
				{
					bikeProxy.BikeFeature = featureList[0].Id;
				}
			}
		}
	}
}
