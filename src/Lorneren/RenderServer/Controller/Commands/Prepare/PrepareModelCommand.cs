/*
 * Registers every model proxy the server uses. It runs before the view and the started step, which
 * retrieve these proxies by name.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.RenderServer.Configuration;
using Lorneren.RenderServer.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;


namespace Lorneren.RenderServer.Controller.Commands.Prepare
{
    public class PrepareModelCommand : SimpleCommand
    {
        public override void Execute(INotification aNote)
        {
            // The startup notification's body must be the ApplicationBehaviour; any other type
            // throws on this cast.
            Facade.RegisterProxy(new Lorneren.RenderServer.Model.Proxies.ApplicationProxy((ApplicationBehaviour)aNote.Body));
            
            JSONProxy jsonProxy = new JSONProxy();
            
            jsonProxy.SetCachedFilesExpireTime(0);
            Facade.RegisterProxy(jsonProxy);

            Facade.RegisterProxy(new CameraDataProxy());
            Facade.RegisterProxy(new AssetBundlesProxy());
            Facade.RegisterProxy(new AssetMappingProxy());
            Facade.RegisterProxy(new ErrorLogProxy());
            // These last three are the proxies DestroyControllerCommand removes on shutdown.
            Facade.RegisterProxy(new ServerProxy());
            Facade.RegisterProxy(new WebSocketProxy());
            Facade.RegisterProxy(new RenderRequestProxy());
        }
    }
}
