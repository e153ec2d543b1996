/*
 * Registers the view and model controller mediators and one mediator wrapping the scene's
 * SceneImage component.
 */
using Lorneren.RenderServer.Model.Proxies;
using Lorneren.RenderServer.View.Mediators;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using Lorneren.Bikes.View.Components;

namespace Lorneren.RenderServer.Controller.Commands.Prepare
{
    public class PrepareViewCommand : SimpleCommand
    {
        public override void Execute(INotification aNote)
        {
            Facade.RegisterMediator(new ViewControllerMediator());
            Facade.RegisterMediator(new ModelControllerMediator());

            //Register Mediators for needed UnityView Components
            var sceneImage = Object.FindObjectOfType<SceneImage>();
            // FindObjectOfType returns null when no active SceneImage is in the scene, and the
            // mediator is then built with null.
            Facade.RegisterMediator(new SceneImageMediator(sceneImage));
        }
    }
}
