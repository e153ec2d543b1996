/*
 * Drives the model-selection panel. It fills the panel with the current category's models, reacts
 * to its buttons and carousel selection, and starts asset bundle downloads with progress. Entering
 * the Models state from Categories loads missing background images as promises. Once they all
 * settle, it hands the models to the panel, shows it and registers the button labels; returning
 * from Explore just shows the panel again, and leaving for Categories destroys the images so the
 * next visit reloads them. Removal is two-step: the button stores the model name and requests a
 * confirmation panel, whose answer arrives in HandleModelDeselection.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorneren.Core.Model.VO;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.View.Mediators;
using Lorneren.Core.Model.Enums;
using PureMVC.Interfaces;
using RSG;
using Lorneren.Bikes.View.Components.ModelsPanel;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.Proxies;
using System;

namespace Lorneren.Bikes.View.Mediators
{

    public class ModelsPanelMediator : BaseMediator
    {
        //----------------------------------------------------------------------------------------------
        // CONSTANTS
        //----------------------------------------------------------------------------------------------
        public new const string NAME = "ModelsPanelMediator";

        //----------------------------------------------------------------------------------------------
        // FIELDS
        //----------------------------------------------------------------------------------------------
        public AssetFileManifestVO Asset;

        /// <summary>
        /// Name of the model awaiting removal confirmation; the "Remove" button sets it,
        /// HandleModelDeselection reads it, and it is reset to "" when the user declines.
        /// </summary>
        private string deleteBikeID = "";

        //----------------------------------------------------------------------------------------------
        // PROPERTIES
        //----------------------------------------------------------------------------------------------
        public ModelsPanelView ModelsPanel { get; set; }

        #region PureMVC

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    "ApplicationStateChanged",
                    "CategoryChanged",
                    "BikeDataLoaded",
                    "MenuStateChanged",
                    "BikeModelChanged",
                    "NetworkFailure"
                };
            }
        }

        public ModelsPanelMediator(ModelsPanelView aModelsPanel) : base(NAME)
        {
            ModelsPanel = aModelsPanel;
        }

        public override void OnRegister()
        {
            base.OnRegister();

            if (ModelsPanel == null)
            {
                Debug.LogError("View Component not attached!");
            }

            // OnButtonClick passes a model name and a button name; OnSelectModel passes a model
            // name and an int.
            ModelsPanel.OnButtonClick += HandleButtons;
            ModelsPanel.OnSelectModel += HandleModelSelection;

            // The panel starts hidden, then HandleApplicationState applies the current state at
            // once, so registering while already in Models or Categories is handled.
            ModelsPanel.Hide(0f);

            HandleApplicationState();
        }
        private void HandleButtons(string ID, string namebutton)
        {

            // ID is matched against model names, and every button case below acts on the model
            // found here.
            BikeConfiguration.Model aModel = TheBikeProxy.Models.Find(m => m.Name == ID);

            switch (namebutton)
            {
                case "Configure":

                    // If an item whose GameObject name equals the button name is not ready to
                    // press, the method returns; a ready match, or no match at all, lets the
                    // selection go ahead.
                    foreach (ModelsPanelItem aBikeThumbnail in ModelsPanel.ModelItems)
                    {
                        if (aBikeThumbnail.gameObject.name == namebutton)
                        {
                            if (aBikeThumbnail.IsReadyToPress)
                                break;
                            return;
                        }
                    }

                    // A model whose bundle or prefab is already loaded is selected at once;
                    // otherwise LoadModel only downloads it and does not select it.
                    if (aModel.AssetBundleLoaded || aModel.PrefabLoaded)
                    {
                        SendNotification("SelectModel", aModel);
                    }
                    else
                    {
                        LoadModel(aModel);
                    }
                    break;
                case "Video":
                    Application.OpenURL(aModel.videoUrl);                  
                    break;
                case "Remove":
                    // The name is kept in a field because the confirmation answer comes back later
                    // through a response handler that receives only a bool.
                    deleteBikeID = ID;

                    NotificationRequestVO aNotificationRequestVO = new NotificationRequestVO();
                    aNotificationRequestVO.NotificationType = NotificationType.RemoveBike;
                    aNotificationRequestVO.ResponseHandler += HandleModelDeselection;

                    SendNotification("RequestNotificationPanel", aNotificationRequestVO);
                    break;
                default:
                    break;

            }
        }

        public override void HandleNotification(INotification notification)
        {
            base.HandleNotification(notification);

            switch (notification.Name)
            {
                case "ApplicationStateChanged":
                    HandleApplicationState();
                    break;

                case "CategoryChanged":
                    HandleBikeCategory();
                    break;

                case "BikeDataLoaded":
                    break;

                case "MenuStateChanged":
                    OnMenuStateChanged();
                    break;

                case "BikeModelChanged":
                    OnPrefabChanged();
                    break;

                case "NetworkFailure":
                    OnNetworkFailure();
                    break;
            }
        }

        #endregion

        private void OnNetworkFailure()
        {
            // After a network failure every item is marked unable to view online, and this
            // mediator never sets it back to true.
            ModelsPanel.ModelItems.ForEach(delegate (ModelsPanelItem model) { model.CanViewOnline = false; });
        }

        private void OnPrefabChanged()
        {
            Debug.Log("state : " + TheApplicationProxy.State + " / active : " + ModelsPanel.IsActive());

            // When a new bike model is announced in the Explore state, a panel that is still
            // active is hidden instantly.
            if (TheApplicationProxy.State == ApplicationState.Explore && ModelsPanel.IsActive())
            {
                ModelsPanel.Hide(0f);
            }
        }

        private void OnMenuStateChanged()
        {
            // Opening the menu hides the panel UI if it is active; closing the menu shows the UI
            // again only in the Models state.
            switch (TheApplicationProxy.Menu)
            {
                case MenuState.Open:
                    if (ModelsPanel.IsActive())
                    {
                        ModelsPanel.HideUI();
                    }
                    break;

                case MenuState.Close:
                    if (TheApplicationProxy.State == ApplicationState.Models)
                    {
                        ModelsPanel.ShowUI();
                    }
                    break;
            }
        }


        private void OnDataLoaded()
        {
            // Only models of the current category are handled, and only those with a null Image
            // get a load promise.
            List<BikeConfiguration.Model> aModels = TheBikeProxy.Models.FindAll(b => b.category == TheApplicationProxy.Category);

            List<IPromise> promises = new List<IPromise>();

            aModels.ForEach(delegate (BikeConfiguration.Model bike)
            {
                if (bike.Image == null)
                {
                    promises.Add(LoadModelImage(bike));
                }
            });

            // LoadModelImage resolves even when a texture fails, so a missing image does not stop
            // the panel from being filled; that model just keeps a null Image.
            Promise.All(promises)
                .Then(delegate ()
                {
                    HandleImagesLoaded();
                })
                .Catch(delegate (System.Exception e)
                {
                    Debug.LogWarning(e.Message);
                });
        }

        private void HandleImagesLoaded()
        {
            List<BikeConfiguration.Model> aModels = TheBikeProxy.Models.FindAll(b => b.category == TheApplicationProxy.Category);
            // Uses the same category filter as OnDataLoaded; the panel is shown only if the state
            // is still Models once the images have settled.
            ModelsPanel.SetModels(aModels);

            if (TheApplicationProxy.State == ApplicationState.Models)
            {
                ModelsPanel.Show(0f);
            }

            // Each Text of the website, configure, video and remove buttons is sent to
            // "RegisterText" under its own key, and this repeats on every completed image load.
            ModelsPanel.WebsiteText.ForEach(delegate (UnityEngine.UI.Text text)
            {
                SendNotification("RegisterText", new TextVO("APP_MODEL_SELECTION_WEBSITE_BUTTON", text, true));
            });

            ModelsPanel.ConfigureText.ForEach(delegate (UnityEngine.UI.Text text)
            {
                SendNotification("RegisterText", new TextVO("APP_MODEL_SELECTION_CONFIGURE_BUTTON", text, true));
            });

            ModelsPanel.VideoText.ForEach(delegate (UnityEngine.UI.Text text)
            {
                SendNotification("RegisterText", new TextVO("APP_MODEL_SELECTION_VIDEO_BUTTON", text, true));

            });

            ModelsPanel.RemoveText.ForEach(delegate (UnityEngine.UI.Text text)
            {
                SendNotification("RegisterText", new TextVO("APP_MODEL_SELECTION_REMOVE_BUTTON", text, true));
            });
        }

        private void HandleApplicationState()
        {
            ApplicationState aState = TheApplicationProxy.State;

            // Returning from Explore reuses the already filled panel, so only the stored bike
            // index is restored; coming from Categories reloads images and models for the current
            // category.
            if ((aState == ApplicationState.Models) && (TheApplicationProxy.GetLastState() == ApplicationState.Explore))
            {
                ModelsPanel.bikeIndex = TheApplicationProxy.BikeIndex;
                ModelsPanel.Show(.0f);
            }
            else if ((aState == ApplicationState.Models) && (TheApplicationProxy.GetLastState() == ApplicationState.Categories))
            {
                ModelsPanel.bikeIndex = TheApplicationProxy.BikeIndex;
                OnDataLoaded();
            }
            else if (aState == ApplicationState.Categories)
            {
                // Destroying the textures and nulling Image makes OnDataLoaded fetch them again on
                // the next entry to Models.
                ModelsPanel.gameObject.SetActive(false);

                List<BikeConfiguration.Model> aModels = TheBikeProxy.Models.FindAll(b => b.category == TheApplicationProxy.Category);
                aModels.ForEach(delegate (BikeConfiguration.Model bike)
                {
                    UnityEngine.Object.Destroy(bike.Image);
                    bike.Image = null;
                });
            }
        }

        private void HandleBikeCategory()
        {

        }

        private void HandleModelSelection(string ID, int index)
        {
            // Selection is ignored until product data is loaded and for models with neither bundle
            // nor prefab loaded; unlike the Configure button, it never starts a download.
            if (TheProductDataProxy.Loaded)
            {
                BikeConfiguration.Model aModel = TheBikeProxy.Models.Find(m => m.Name == ID);

                if (aModel.AssetBundleLoaded || aModel.PrefabLoaded)
                {
                    ModelsPanel.HideUI();

                    // The carousel's destination index is stored on both the panel and
                    // TheApplicationProxy, and HandleApplicationState reads it back on the next
                    // entry to Models.
                    TheApplicationProxy.BikeIndex = ModelsPanel.bikeIndex = (int)ModelsPanel.Carousel._DestIndex;
                    Debug.Log("new bike index : " + ModelsPanel.bikeIndex);

                    SendNotification("SelectModel", aModel);
                }
            }
        }

        private void HandleModelDeselection(bool yesNo)
        {
            // A declined confirmation only clears the pending name.
            if (yesNo == false)
            {
                deleteBikeID = "";
                return;
            }
            
            if (TheProductDataProxy.Loaded)
            {
                BikeConfiguration.Model aModel = TheBikeProxy.Models.Find(m => m.Name == deleteBikeID);

                // Only a model with a loaded asset bundle is removed; for a prefab-only model a
                // confirmed removal sends nothing.
                if (aModel.AssetBundleLoaded)
                {
                    SendNotification("RemoveModel", deleteBikeID);

                    // Send to remove from memory
                    SendNotification("AssetBundleDeleted", aModel.AssetBundleName);

                    // Track event of analytics
                    AnalyticsProxy.TrackEvent("Configurator", "DeleteBike", AnalyticsProxy.GetVariantName(deleteBikeID));

                    ModelsPanelItem aModelItem = ModelsPanel.GetModelItemByName(deleteBikeID);
                }
            }
        }


        /// <summary>
        /// Wraps the texture request in a promise that resolves on both success and failure; a
        /// failure is only logged, and the progress callback is empty.
        /// </summary>
        private IPromise LoadModelImage(BikeConfiguration.Model aModel)
        {
            return new Promise(delegate (Action resolve, Action<Exception> reject)
            {
                TexturesProxy aProxy = Facade.RetrieveProxy("TexturesProxy") as TexturesProxy;
                aProxy.GetTexture(aModel.backgroundUrl, TextureType.Category, false, delegate (float progress)
                {

                })
                    .Then(delegate (Texture2D texture)
                    {
                        aModel.Image = texture;
                        resolve();
                    })
                    .Catch(delegate (Exception e)
                    {
                        Debug.LogWarning("No media loaded for: " + aModel.Name + " - url: " + aModel.backgroundUrl);
                        resolve();
                    });
            });
        }

        private void LoadModel(BikeConfiguration.Model model)
        {
            ModelsPanelItem target = ModelsPanel.GetModelItemByName(model.Name);

            // Downloads start only for NotLoaded or CanUpdate models; setting Downloading at once
            // makes another Configure press during the download do nothing here.
            if ((model.State == ModelState.NotLoaded) || (model.State == ModelState.CanUpdate))
            {
                AnalyticsProxy.TrackEvent("Configurator", "DownloadBike", AnalyticsProxy.GetVariantName(model.Name));

                model.State = ModelState.Downloading;

                // _progress is captured by the progress callback and read by the completion
                // callback, which treats any value below 1 as an incomplete download.
                float _progress = 0f;
                DateTime theStartTime = System.DateTime.Now;

                TheAssetBundlesProxy.GetAsset(model.AssetBundleName, delegate ()
                {
                    // The completion callback clears Unity's cache through Caching.ClearCache
                    // before checking the outcome.
                    Caching.ClearCache();

                    if (_progress >= 1f)
                    {
                        // For example, a download finishing 42.5 seconds after theStartTime sends
                        // 42.5 as BikeDownloadTime.
                        TimeSpan aDownloadTimeSpan = System.DateTime.Now - theStartTime;
                        AnalyticsProxy.TrackEvent("AppStats", "BikeDownloadTime", aDownloadTimeSpan.TotalSeconds);

                        SendNotification("AssetBundleDownloaded", model.AssetBundleName);
                    }
                    else
                    {
                        // An incomplete download is reported as deleted, and a network-error panel
                        // is requested with a response handler that does nothing.
                        SendNotification("AssetBundleDeleted", model.AssetBundleName);
                        SendNotification("RequestNotificationPanel", new NotificationRequestVO()
                        {
                            NotificationType = NotificationType.NetworkError,
                            ResponseHandler = new NotificationResponseHandler(delegate (bool yesNo) { })
                        });
                    }
                }, delegate (Exception exception)
                {
                    // On error the state returns to NotLoaded, so a later Configure press can
                    // start the download again.
                    model.State = ModelState.NotLoaded;
                }, delegate (float progress)
                {
                    _progress = progress;
                    // target was looked up before the download started and receives each progress
                    // value as it arrives.
                    target.SetDownloadProgress(progress);
                });
            }
        }

    }
}
