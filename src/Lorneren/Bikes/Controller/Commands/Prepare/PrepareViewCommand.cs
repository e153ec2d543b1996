/*
 * Builds the view layer at startup by registering a mediator for each UI component. It finds the
 * components in the loaded scene either by type or by fixed GameObject names. The components are
 * looked up once, here, so they must exist and be active when this command runs. The loading panel
 * is shared between the activity indicator and loading panel mediators, and each fade component of
 * one type gets its own mediator with a distinct name.
 */
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Configuration;
using Lorneren.Bikes.View.Mediators;
using Lorneren.Bikes.View.Mediators.ColorSelection;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace Lorneren.Bikes.Controller.Commands.Prepare
{
	public class PrepareViewCommand : SimpleCommand
	{
		public override void Execute (INotification aNote)
		{
			// The two controller mediators take no scene component.
			Facade.RegisterMediator (new ViewControllerMediator ());
			Facade.RegisterMediator (new ModelControllerMediator ());
			
			BikeSelector bikeSelector = UnityEngine.Object.FindObjectOfType<BikeSelector> ();
			Facade.RegisterMediator (new BikeSelectorMediator (bikeSelector));
			
			// GameObject.Find matches only active objects by exact name; if it returns null, the
			// GetComponent call throws.
			ColorSelectorView colorSelectorView = GameObject.Find ("ColorSelector").GetComponent<ColorSelectorView> ();
			Facade.RegisterMediator (new ColorSelectorMediator (colorSelectorView));
			
			Facade.RegisterMediator (new TitleOverlayMediator (UnityEngine.Object.FindObjectOfType<TitleOverlay> ()));
			
			// The three AR and share buttons are looked up by name, and each is taken as a
			// FadeButton.
			Facade.RegisterMediator (new StartARButtonMediator (GameObject.Find ("StartARButton").GetComponent<Alsanex.UnityLib.UI.FadeButton> ()));
			Facade.RegisterMediator (new StopARButtonMediator (GameObject.Find ("StopARButton").GetComponent<Alsanex.UnityLib.UI.FadeButton> ()));
			Facade.RegisterMediator (new ShareButtonMediator (GameObject.Find ("ARShareButton").GetComponent<Alsanex.UnityLib.UI.FadeButton> ()));
			
			Facade.RegisterMediator (new SceneImageMediator (UnityEngine.Object.FindObjectOfType<SceneImage> ()));
			Facade.RegisterMediator (new ShareDialogMediator (UnityEngine.Object.FindObjectOfType<ShareDialog> ()));
			Facade.RegisterMediator (new ShopListMediator (UnityEngine.Object.FindObjectOfType<View.Components.ShopList.ShopList> ()));
			Facade.RegisterMediator (new ConfigureMediator (UnityEngine.Object.FindObjectOfType<View.Components.Configure.ConfigurePanelView> ()));


			// FindObjectsOfType returns every active instance. PureMVC keys mediators by name, so
			// each instance gets a distinct name made from its index: for two instances,
			// ConfigureExploreFadeMediator0 and ConfigureExploreFadeMediator1.
			View.Components.ViewController.ConfigureExploreFadeComponent[] ConfigureExploreFadeComponentArray = UnityEngine.Object.FindObjectsOfType<View.Components.ViewController.ConfigureExploreFadeComponent> ();
			for (int i = 0; i < ConfigureExploreFadeComponentArray.Length; i++) {
                Facade.RegisterMediator(new ConfigureExploreFadeMediator("ConfigureExploreFadeMediator" + i, ConfigureExploreFadeComponentArray[i]));
			}
			
			Facade.RegisterMediator (new BackButtonMediator (GameObject.Find ("BackButton").GetComponent<MenuButtonView> ()));
			Facade.RegisterMediator (new FeatureSliderMediator (UnityEngine.Object.FindObjectOfType<FeatureSlider> ()));
			
			
			Facade.RegisterMediator (new UserMenuMediator (UnityEngine.Object.FindObjectOfType<View.Components.UserMenu.UserMenuView> ()));
			Facade.RegisterMediator (new TermsPanelMediator (UnityEngine.Object.FindObjectOfType<TermsPanel> ()));
			Facade.RegisterMediator (new View.Mediators.Settings.SettingsPanelMediator (UnityEngine.Object.FindObjectOfType<SettingsPanelView> ()));
			
			Facade.RegisterMediator (new NotificationsPanelMediator (UnityEngine.Object.FindObjectOfType<NotificationsPanel> ()));
			
			// The loading panel is found once and handed to both the activity indicator mediator
			// and its own mediator.
			View.Components.Loading.LoadingPanel loadingPanel = GameObject.Find ("LoadingPanel").GetComponent<View.Components.Loading.LoadingPanel>();
			Facade.RegisterMediator (new ActivityIndicatorMediator (GameObject.Find ("ActivityIndicator"), loadingPanel));
			Facade.RegisterMediator (new LoadingPanelMediator (loadingPanel));
			
			// Each mediator given a FindObjectOfType result receives null if the scene lacks that
			// component.
			Facade.RegisterMediator (new UIBlockerMediator (UnityEngine.Object.FindObjectOfType<BlockerView> ()));
			Facade.RegisterMediator (new RangeMenuMediator (UnityEngine.Object.FindObjectOfType<RangeMenuView> ()));
			Facade.RegisterMediator (new RangeSelectMediator (UnityEngine.Object.FindObjectOfType<RangeSelectView> ()));
			Facade.RegisterMediator (new BikeSelectMediator (UnityEngine.Object.FindObjectOfType<BikeSelectView> ()));
			Facade.RegisterMediator (new BikeVideosMediator (UnityEngine.Object.FindObjectOfType<BikeVideosView> ()));
			
			Facade.RegisterMediator (new SettingsMenuMediator (UnityEngine.Object.FindObjectOfType<SettingsMenuView> ()));
			Facade.RegisterMediator (new AccessoryCatalogueMediator (UnityEngine.Object.FindObjectOfType<AccessoryCatalogueView> ()));
			Facade.RegisterMediator (new RotateDeviceMediator (UnityEngine.Object.FindObjectOfType<RotateDeviceView> ()));
			Facade.RegisterMediator (new MissingAccessoryIconMediator (UnityEngine.Object.FindObjectOfType<MissingAccessoryIconOverlay> ()));
			Facade.RegisterMediator (new VideoPlayerMediator (UnityEngine.Object.FindObjectOfType<VideoPlayerView> ()));
			Facade.RegisterMediator (new OnBoardingMediator (UnityEngine.Object.FindObjectOfType<OnBoardingView> ()));
		}
	}
}
