using PureMVC.Interfaces;
using PureMVC.Patterns;

using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;

using Lorneren.Core.Model;


namespace Lorneren.Bikes.Controller.Commands
{
    /**
	* A simple Command.
	*/
    public class SetApplicationStateCommand : SimpleCommand
    {
        /**
		* Execute logic for this command
		*   
		* This command has no response.
		* You can listen for any results which would be sent as notifications
		* and apply additional logic here.
		*/
        public override void Execute(INotification aNotification)
        {
            ApplicationProxy theApplicationProxy = (ApplicationProxy)Facade.RetrieveProxy(ApplicationProxy.NAME);
            ProductDataProxy theProductDataProxy = (ProductDataProxy)Facade.RetrieveProxy(ProductDataProxy.NAME);

            ApplicationState aNewState = (ApplicationState)aNotification.Body;

            //Before going to a new state, we stop AR if activated
            ARProxy theARProxy = (ARProxy)Facade.RetrieveProxy(ARProxy.NAME);
            // AR is stopped whenever the app leaves for any other state while AR is starting.
            if (aNewState != ApplicationState.AR && theARProxy.IsStarting)
                SendNotification(Constants.StopAR);

            // Don't go into configure mode if we can't
            if (aNewState == ApplicationState.Configure)
            {
                string theModelId = "";
                // An empty model id is passed; when the result is not configurable, Configure is
                // replaced by ConfigureColor.
                if (!theProductDataProxy.IsModelConfigurable(theModelId))
                {
                    aNewState = ApplicationState.ConfigureColor;
                }
            }

            // Setting the state last means the proxy sees only the final state, after any
            // redirect.
            theApplicationProxy.State = aNewState;
        }
    }
}
