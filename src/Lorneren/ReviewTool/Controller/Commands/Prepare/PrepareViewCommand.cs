using PureMVC.Interfaces;
using PureMVC.Patterns;
using Lorneren.ReviewTool.View.Mediators;
using Lorneren.ReviewTool.View.Components;
using Lorneren.Bikes.View.Components.Loading;
using UnityEngine;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Mediators;
using ViewControllerMediator = Lorneren.ReviewTool.View.Mediators.ViewControllerMediator;
using ModelControllerMediator = Lorneren.ReviewTool.View.Mediators.ModelControllerMediator;
using SceneImageMediator = Lorneren.ReviewTool.View.Mediators.SceneImageMediator;

namespace Lorneren.ReviewTool.Controller.Commands.Prepare
{
	/**
	 * Initialises all the mediators of the application
	 */
	public class PrepareViewCommand : SimpleCommand
	{
		override public void Execute(INotification aNote)
		{
			// These two take no view component. The aliases at the top pick the ReviewTool
			// versions, because the Bikes mediator namespace is imported too.
			Facade.RegisterMediator(new ViewControllerMediator());
			Facade.RegisterMediator(new ModelControllerMediator());

			// FindObjectOfType returns null when no active object of that type is in the scene,
			// and the mediator is then built with a null view.
			Facade.RegisterMediator(new SceneImageMediator(GameObject.FindObjectOfType<SceneImageContainer>()));

            // GameObject.Find also returns null for a missing or inactive object, and calling
            // GetComponent on that null throws here. The mediators after this line are then never
            // registered.
            LoadingPanel lActivityPanel = GameObject.Find("LoadingPanel").GetComponent<LoadingPanel>();
            // One LoadingPanel instance is shared by the activity indicator mediator and the
            // loading panel mediator.
            Facade.RegisterMediator (new ActivityIndicatorMediator (GameObject.Find ("ActivityIndicator"), lActivityPanel));
			Facade.RegisterMediator (new LoadingPanelMediator (lActivityPanel));
			Facade.RegisterMediator(new UIBlockerMediator(GameObject.FindObjectOfType<BlockerView>()));
			Facade.RegisterMediator(new UIBackgroundMediator(GameObject.FindObjectOfType<UIBackgroundComponent>()));

			// The screen mediators follow, each bound to the first active component of its type
			// found in the scene.
			Facade.RegisterMediator(new LoginMediator(GameObject.FindObjectOfType<LoginViewComponent>()));
			Facade.RegisterMediator(new LoadingMediator(GameObject.FindObjectOfType<LoadingViewComponent>()));
			Facade.RegisterMediator(new SessionListMediator(GameObject.FindObjectOfType<SessionListViewComponent>()));
			Facade.RegisterMediator(new TopMenuMediator(GameObject.FindObjectOfType<TopMenuViewComponent>()));
			Facade.RegisterMediator(new ReviewMediator(GameObject.FindObjectOfType<ReviewViewComponent>()));
			Facade.RegisterMediator(new AnnotationMediator(GameObject.FindObjectOfType<AnnotationViewComponent>()));
            Facade.RegisterMediator(new DialogMediator(GameObject.FindObjectOfType<DialogViewComponent>()));
			Facade.RegisterMediator(new HeaderMediator(GameObject.FindObjectOfType<HeaderViewComponent>()));
		}
	}
}
