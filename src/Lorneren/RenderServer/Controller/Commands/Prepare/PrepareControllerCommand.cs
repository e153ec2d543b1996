/*
 * Maps every notification name the render server uses to its command class. PureMVC makes a fresh
 * command instance for each notification, so these commands keep no state between calls except in
 * static fields.
 */
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Core.Model.Proxies;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.RenderServer.Configuration;
using Lorneren.RenderServer.Model.Proxies;
using PureMVC.Interfaces;
using PureMVC.Patterns;


namespace Lorneren.RenderServer.Controller.Commands.Prepare
{
    public class PrepareControllerCommand : SimpleCommand
    {
        public override void Execute(INotification aNote)
        {
            // All three loaded notifications go to one command, which proceeds only when all three
            // proxies are done.
            Facade.RegisterCommand("CameraDataLoaded",               typeof(DataLoadedCommand));
            Facade.RegisterCommand("AssetManifestLoaded",            typeof(DataLoadedCommand));
            Facade.RegisterCommand("AssetMappingLoaded",             typeof(DataLoadedCommand));
            Facade.RegisterCommand("RenderServer.SetApplicationState",   typeof(SetApplicationStateCommand));

            //Caching a model
            Facade.RegisterCommand("RenderServer.LoadAllModels", typeof(LoadModelsCommand));
            // LoadModelsCommand starts caching on LoadAllModels and advances one bundle per
            // LoadedModelsUpdated, whose body is the list of bundles cached so far.
            Facade.RegisterCommand("RenderServer.LoadedModelsUpdated", typeof(LoadModelsCommand));
            
            //Rendering
            Facade.RegisterCommand("RenderServer.RenderError", typeof(Rendering.RenderRequestErrorCommand));
            //Determines whether to Display a Waiting Screen or Not
            Facade.RegisterCommand("RenderServer.RenderServerReady", typeof(Rendering.RenderRequestCommand));
            // Queue changes share one command, which switches on the notification name to pick the
            // handler.
            Facade.RegisterCommand("RenderServer.AddRenderRequest", typeof(Rendering.RenderRequestCommand));
            Facade.RegisterCommand("RenderServer.CancelCurrentRenderRequest", typeof(Rendering.RenderRequestCommand));
            Facade.RegisterCommand("RenderServer.CancelSpecificRenderRequest", typeof(Rendering.RenderRequestCommand));
            Facade.RegisterCommand("RenderServer.CancelAllRenderRequests", typeof(Rendering.RenderRequestCommand));
            Facade.RegisterCommand("RenderServer.RenderRequestComplete", typeof(Rendering.RenderRequestCommand));
            // StartRenderRequest builds the bike configuration; UpdatedBikeConfig carries a bool
            // saying whether the bike could be set up, and on true captures and returns the
            // screenshot.
            Facade.RegisterCommand("RenderServer.StartRenderRequest", typeof(Rendering.RenderRequestFlowCommand));
            Facade.RegisterCommand("RenderServer.UpdatedBikeConfig", typeof(Rendering.RenderRequestFlowCommand));


            Facade.RegisterCommand("RenderServer.CoreApplicationDestroyed", typeof(DestroyControllerCommand));

            // All four log levels and socket errors end in ErrorLogProxy through one command.
            Facade.RegisterCommand("RenderServer.LogDebug", typeof(Rendering.RenderServerLogCommand));
            Facade.RegisterCommand("RenderServer.LogInfo", typeof(Rendering.RenderServerLogCommand));
            Facade.RegisterCommand("RenderServer.LogWarning", typeof(Rendering.RenderServerLogCommand));
            Facade.RegisterCommand("RenderServer.LogError", typeof(Rendering.RenderServerLogCommand));
            Facade.RegisterCommand("RenderServer.RenderServerError", typeof(Rendering.RenderServerLogCommand));
        }
    }
}
