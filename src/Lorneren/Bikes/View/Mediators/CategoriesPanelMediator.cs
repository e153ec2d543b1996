/*
 * Holds two PureMVC mediators. ConfigureExploreFadeMediator forwards three configure-explore
 * notifications to its fade component. CategoriesPanelMediator drives the bike categories panel.
 * On the Categories state it loads model thumbnails and category images in parallel, then fills
 * the panel with each non-None category that has models and shows it. Its Configure button either
 * selects an already loaded model or downloads the model's asset bundle. Its Remove button opens a
 * confirmation panel whose yes/no answer comes back asynchronously, using deleteBikeID to remember
 * which bike was meant. categoryImages is filled by LoadCategoryImage and read when the panel is
 * rebuilt.
 */
using System.Collections.Generic;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Lorneren.Bikes.Configuration;
using UnityEngine;
using Lorneren.Bikes.View.Components;
using ViewController = Lorneren.Bikes.View.Components.ViewController;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Constants;
using Lorneren.Bikes.View.Enums;
using RSG;
using System;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Bikes.View;

namespace Lorneren.Bikes.View.Mediators
{

	/// <summary>
	/// A mediator which will trigger the start of configure explore animation
	/// </summary>
	public class ConfigureExploreFadeMediator : Mediator
	{
		/// <summary>
		/// new hides any NAME constant inherited from the PureMVC Mediator base.
		/// </summary>
		public new const string NAME = "ConfigureExploreFadeMediator";

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>
				{
					ApplicationConstants.EVT_CONFIGURE_EXPLORE_STARTED,
					ApplicationConstants.EVT_CONFIGURE_EXPLORE_STOPPED,
					ApplicationConstants.EVT_CONFIGURE_EXPLORE_FRACTION_CHANGED
				};
			}
		}

		/// <summary>
		/// Null when the component is of another type; HandleNotification then ignores every
		/// notification.
		/// </summary>
		public ViewController.ConfigureExploreFadeComponent FadeComponent
		{
			get { return ViewComponent as ViewController.ConfigureExploreFadeComponent; }
		}

		public ConfigureExploreFadeMediator(ViewController.ConfigureExploreFadeComponent aViewComponent) : base(NAME, aViewComponent)
		{
			
		}

		/// <summary>
		/// Lets several instances be registered under different names, since PureMVC keys mediators
		/// by name.
		/// </summary>
		public ConfigureExploreFadeMediator(string aMediatorName, ViewController.ConfigureExploreFadeComponent aViewComponent) : base(aMediatorName, aViewComponent)
		{

		}

		public override void OnRegister()
		{
			if (FadeComponent == null)
			{
				Debug.LogError("No ConfigureExploreFadeComponent assigned");
			}
		}


		/// <summary>
		/// Handle all events
		/// </summary>
		/// <param name="aNotification">Notification.</param>
		public override void HandleNotification(INotification aNotification)
		{
			if (FadeComponent == null)
			{
				return;
			}

			var name = aNotification.Name;

			switch (name)
			{
				case ApplicationConstants.EVT_CONFIGURE_EXPLORE_STARTED:
					FadeComponent.StartConfigureExplore();
					break;

				case ApplicationConstants.EVT_CONFIGURE_EXPLORE_STOPPED:
					FadeComponent.StopConfigureExplore();
					break;

				case ApplicationConstants.EVT_CONFIGURE_EXPLORE_FRACTION_CHANGED:
					// The body must be a boxed float; unboxing any other type throws
					// InvalidCastException.
					FadeComponent.SetConfigureExploreFraction((float)aNotification.Body);
					break;
				default:
					break;
			}

		}


	}

public class CategoriesPanelMediator : BaseMediator
{
	public new const string NAME = "CategoriesPanelMediator";
	/// <summary>
	/// Holds the bike name between the Remove click and the confirmation answer, because the
	/// response handler only receives a bool.
	/// </summary>
	private string deleteBikeID = "";
	/// <summary>
	/// Keyed by BikeCategory.ToString(), matching the key used in LoadCategoryImage and
	/// HandleImagesLoaded.
	/// </summary>
	private Dictionary<string, Texture2D> categoryImages = new Dictionary<string, Texture2D>();
	public Lorneren.Core.Model.Proxies.Loading.AssetFileManifestVO Asset;

	public CategoriesPanelView CategoriesPanel { get; set; }

	public override IEnumerable<string> ListNotificationInterests
	{
		get
		{
			return new List<string>
			{
                ApplicationConstants.EVT_APPLICATION_STATE_CHANGED,
				ApplicationConstants.EVT_BIKE_DATA_LOADED,
				ApplicationConstants.EVT_MENU_STATE_CHANGED,
				ApplicationConstants.EVT_BIKE_MODEL_CHANGED,
				ApplicationConstants.EVT_NETWORK_FAILURE
			};
		}
	}

	/// <summary>
	/// No view component is passed to the base; the panel is kept in CategoriesPanel instead.
	/// </summary>
	public CategoriesPanelMediator(CategoriesPanelView aModelsPanel) : base(NAME)
	{
		CategoriesPanel = aModelsPanel;
	}

    public override void OnRegister()
    {
        base.OnRegister();

        if (CategoriesPanel == null)
        {
            Debug.LogError("View Component not attached!");
            return;
        }

        SendNotification(ApplicationConstants.CMD_REGISTER_TEXT, new TextVO(BikeDataConstants.TXT_SELECT_MODEL, CategoriesPanel.Title, true));

        CategoriesPanel.OnButtonClick += HandleButtons;
        CategoriesPanel.OnSelectModel += HandleModelSelection;

        // The panel starts hidden, and HandleApplicationState shows it straight away if the app is
        // already on Categories.
        CategoriesPanel.Hide(0.0f);
        HandleApplicationState();
    }

    void HandleButtons(string ID, string namebutton)
    {
        switch (namebutton)
        {
            case "Configure":
                BikeConfiguration.Model mod = TheBikeProxy.Models.Find(m => m.Name == ID);
                // A model available from either an asset bundle or a prefab is selected at once;
                // otherwise LoadModel starts a download.
                if (mod.AssetBundleLoaded || mod.PrefabLoaded)
                {
                    SendNotification(ApplicationConstants.CMD_SELECT_MODEL, mod);
                }
                else
                {
                    LoadModel(ID);
                }
                break;
            case "Remove":
                deleteBikeID = ID;
                Lorneren.Core.Model.VO.NotificationRequestVO _notification = new Lorneren.Core.Model.VO.NotificationRequestVO();
                _notification.NotificationType = Lorneren.Core.Model.Enums.NotificationType.RemoveBike;
                _notification.ResponseHandler =  HandleModelDeselection;
                SendNotification(ApplicationConstants.CMD_REQUEST_NOTIFICATION_PANEL, _notification);
                break;
        }
    }
		
    public override void HandleNotification(INotification notification)
    {
        base.HandleNotification(notification);

        switch (notification.Name)
        {
            case ApplicationConstants.EVT_APPLICATION_STATE_CHANGED:
                HandleApplicationState();
                break;
            case ApplicationConstants.EVT_BIKE_DATA_LOADED:
                // Fresh bike data rebuilds the panel from scratch, but only while the categories
                // page is current.
                if (TheApplicationProxy.State == ApplicationState.Categories) {
                    OnDataLoaded(true);
                }
                break;
            case ApplicationConstants.EVT_MENU_STATE_CHANGED:
                OnMenuStateChanged();
                break;
            case ApplicationConstants.EVT_BIKE_MODEL_CHANGED:
                break;
            case ApplicationConstants.EVT_NETWORK_FAILURE:
                OnNetworkFailure();
                break;
        }
    }

    void OnNetworkFailure()
    {
    }

    void OnPrefabChanged()
    {		
		Debug.Log("state : " + TheApplicationProxy.State +" / active : "+CategoriesPanel.IsActive());
        if (TheApplicationProxy.State == ApplicationState.Explore && CategoriesPanel.IsActive())
		{
			CategoriesPanel.Hide(0.0f);
		}
    }

    private void OnMenuStateChanged()
    {	
    }
    

    /// <summary>
    /// aClearData is true after new bike data arrives and false on a plain state change, when
    /// categories already on the panel are kept.
    /// </summary>
    private void OnDataLoaded(bool aClearData = false)
    {
        if (TheApplicationProxy.State != ApplicationState.Categories)
        {
            return;
        }

        // When clearing a visible panel it is hidden first; HandleImagesLoaded shows it again
        // after the images load.
        if (CategoriesPanel.IsVisible() & aClearData)
        {
            CategoriesPanel.Hide(0f);
        }
        else
        {
            CategoriesPanel.ShowView();
        }

        var theModels = TheBikeProxy.Models;

		//Load the model images
		List<IPromise> promises = new List<IPromise>();
		theModels.ForEach(bike => {
			promises.Add(LoadModelImage(bike));	
		});

		//Get all categories and its images
        foreach (KeyValuePair<BikeCategory, BikeCategoryVO> cat in TheProductDataProxy.BikeCategories)
        {
            promises.Add(LoadCategoryImage(cat.Key.ToString(), cat.Value.AppCarouselImageUrl));
        }

		// Both loaders always resolve, so this continues once every image has been tried, with
		// failed images simply missing.
		Promise.All(promises).Then(delegate {
			HandleImagesLoaded(aClearData);
		}).Catch(e => {
			Debug.LogWarning(e.Message);
		});
    }

	//We check against existing categories, we should only load missing categories
	private void HandleImagesLoaded(bool aClearData = false) {

		// The panel is rebuilt only when asked to clear or when it has no categories yet;
		// otherwise it is just shown again.
		if (aClearData || !CategoriesPanel.HasCategories()) {
			CategoriesPanel.RemoveAllCategories();

			// Categories are added in enum declaration order, skipping None and any category with
			// zero models. A category holding 3 models is added with exactly those 3.
			foreach (BikeCategory cat in Enum.GetValues(typeof(BikeCategory)))
			{
				if (cat != BikeCategory.None)
				{
					var nrOfModels = TheBikeProxy.Models.FindAll(b => b.category == cat).Count;

					if (nrOfModels > 0)
					{
						Debug.Log("Category " + cat + " : " + nrOfModels);

                        // A category whose image failed to load gets a null image,
                        // since failures never add a dictionary entry.
                        Texture2D categoryImage;
                        categoryImages.TryGetValue(cat.ToString(), out categoryImage);
                        CategoriesPanel.AddCategory(cat, TheBikeProxy.Models.FindAll(b => b.category == cat), categoryImage);
					}
				}
			}
		}

        CategoriesPanel.Show(0.4f);
	}

	/// <summary>
	/// Only show categories when user is on "categories" page
	/// </summary>
	private void HandleApplicationState()
	{
		if (TheApplicationProxy.State == ApplicationState.Categories) {
			OnDataLoaded ();
		} else {
			CategoriesPanel.Hide(0f);
		}
	}

	/// <summary>
	/// Handles the model selection.
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="index">Index.</param>
	private void HandleModelSelection(BikeCategory category, int index)
	{
		// The chosen category and index are stored before the Models state is requested.
		TheApplicationProxy.Category = category;
		TheApplicationProxy.BikeIndex = index;
        CategoriesPanel.Hide(0f);
		SendNotification(ApplicationConstants.CMD_SET_APPLICATION_STATE, ApplicationState.Models);
	}

    /// <summary>
	/// Handles the model deselection.
	/// </summary>
	private void HandleModelDeselection(bool yesNo)
	{
        // On yes, remove and asset-bundle-deleted are sent only when product data is loaded and
        // that bike's bundle is loaded; on no, the stored name is cleared.
        if (yesNo)
        {
            if (TheProductDataProxy.Loaded)
            {
                var bike = TheBikeProxy.Models.Find(m => m.Name == deleteBikeID);
                if (bike.AssetBundleLoaded){
                    SendNotification(ApplicationConstants.CMD_REMOVE_MODEL, deleteBikeID);
                    SendNotification(ApplicationConstants.CMD_ASSET_BUNDLE_DELETED, bike.AssetBundleName);
                }
            }
        }else{
            deleteBikeID = "";
        }
	}

	/// <summary>
	/// Load a category image and keep it for the category
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="aCategory">A category.</param>
	/// <param name="aImageUrl">A image url.</param>
	private IPromise LoadCategoryImage(string aCategory, string aImageUrl)
	{
		return new Promise((resolve, reject) => 
		{
			((TexturesProxy)Facade.RetrieveProxy(TexturesProxy.NAME)).GetTexture(aImageUrl, TextureType.Category, false, progress => 
			{

			}).Then(texture => 
			{
				// A texture is stored only on success, so a failed category keeps no entry and
				// gets a null image later.
				categoryImages.Add(aCategory, texture);

				resolve();
			}).Catch(e => 
			{
				Debug.LogWarning("No category image loaded for : " + aCategory+" - url: "+ aImageUrl);
				resolve();
			});
		});
	}

	/// <summary>
	/// Load a thumbnail and put into the model
	/// </summary>
	/// <returns>The image.</returns>
	/// <param name="aModel">A model.</param>
	private IPromise LoadModelImage(BikeConfiguration.Model aModel)
	{
		return new Promise((resolve, reject) => 
		{
			((TexturesProxy)Facade.RetrieveProxy(TexturesProxy.NAME)).GetTexture(aModel.thumbUrl, TextureType.Thumbnail, false, progress => 
			{

			}).Then(texture => 
			{
				// The thumbnail is stored on the model object itself rather than returned.
				aModel.Thumb = texture;

				resolve();
			}).Catch(e => 
			{
				Debug.LogWarning("No media loaded for :" + aModel.Name);
				resolve();
			});
		});
	}

    void LoadModel(string modelName)
    {
        BikeConfiguration.Model theModel = TheBikeProxy.Models.Find(m => m.Name == modelName);

        // Only NotLoaded or CanUpdate models start a download. Setting Downloading right away
        // means a second Configure click during the download starts nothing.
        if (theModel.State == ModelState.NotLoaded ||
            theModel.State == ModelState.CanUpdate)
        {	
            Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("Configurator", "DownloadBike", Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.GetVariantName(modelName));
            theModel.State = ModelState.Downloading;

			// Captured by both callbacks: the progress callback updates it, and the completion
			// callback uses it to tell a finished download from an incomplete one.
			float _progress = 0.0f;

			System.DateTime theStartTime = DateTime.Now;

            TheAssetBundlesProxy.GetAsset(theModel.AssetBundleName,() => {

                //Is model loaded from Cache? Then it yields "2", bug in Unity.. so we need to clear cache after downloading the asset.
                Caching.ClearCache();

				// Completion at progress 1.0 records the elapsed seconds (12.5 for a 12.5 s
				// download) and reports the bundle as downloaded. Any lower value is treated as a
				// failure: the bundle is reported deleted and a network error panel is requested.
				if(_progress >=1.0f)
					{		
					TimeSpan theDuration = DateTime.Now - theStartTime;

					Lorneren.Bikes.Model.Proxies.Analytics.AnalyticsProxy.TrackEvent(TrackingConstants.APP_CATEGORY_STATS, TrackingConstants.ACTION_BIKE_DOWNLOAD_TIME,  theDuration.TotalSeconds);
					SendNotification(ApplicationConstants.CMD_ASSET_BUNDLE_DOWNLOADED, theModel.AssetBundleName); 
				}else{
					SendNotification(ApplicationConstants.CMD_ASSET_BUNDLE_DELETED, theModel.AssetBundleName);
					SendNotification(ApplicationConstants.CMD_REQUEST_NOTIFICATION_PANEL, 
						new Lorneren.Core.Model.VO.NotificationRequestVO{NotificationType = Lorneren.Core.Model.Enums.NotificationType.NetworkError,
							ResponseHandler = 
							delegate	
							{
							}});
				}

            }, exception => {
                // A failed download returns the model to NotLoaded, so a later Configure click can
                // try again.
                theModel.State = ModelState.NotLoaded;
            }, progress => {
				_progress = progress;
            });
        }
    }
}
}
