/*
 * Drives selection of a bike model in stages. SelectModel first loads the model's logo texture
 * into a shared hidden logo object. It then uses the model's product data if it is cached, and
 * otherwise starts loading the data and shows an activity indicator. BikeModelDataLoaded carries
 * loaded data straight to PrepareModelData, the same step the cached path reaches. That step
 * prepares a default bike when the model changed and its assets are ready, and switches the
 * application to Explore. When no default bike is prepared, it hides the indicator and announces
 * the model change itself.
 */
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Core.Model.Proxies.Loading;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.Controller.Commands.Configuration
{
    public class SelectModelCommand : SimpleCommand
    {
        public override void Execute(INotification notification)
        {
            base.Execute(notification);

            string NotificationName = notification.Name;

            switch (NotificationName)
            {
                case "SelectModel":
                    CheckModelLoaded((BikeConfiguration.Model)notification.Body, false);
                    break;
                case "BikeModelDataLoaded":
                    PrepareModelData((BikeModelVO)notification.Body);
                    break;
            }
        }

        /// <summary>
        /// The logo step runs first and calls back in with aHasCheckedLogo true, both on success
        /// and on failure, so data loading follows the logo attempt. A null model is ignored.
        /// </summary>
        protected void CheckModelLoaded(BikeConfiguration.Model aModel, bool aHasCheckedLogo = false)
        {
            if (aModel == null)
                return;

            if (!aHasCheckedLogo)
            {
                SetupModelLogo(aModel);
            }
            else
            {
                ProductDataProxy TheProductDataProxy = (ProductDataProxy)Facade.RetrieveProxy("ProductDataProxy");

                // Cached data is used at once. Otherwise the load starts and the indicator tagged
                // MC is shown; PrepareModelData hides it when it reaches its final step.
                if (TheProductDataProxy.BikeModels.ContainsKey(aModel.Name))
                {
                    PrepareModelData(TheProductDataProxy.BikeModels[aModel.Name]);
                }
                else
                {
                    SendNotification("ShowActivityIndicator", "MC");
                    TheProductDataProxy.LoadBikeData(aModel.Name);
                }
            }
        }

        protected void PrepareModelData(BikeModelVO aModel)
        {
            BikeProxy TheBikeProxy = (BikeProxy)Facade.RetrieveProxy("BikeProxy");
            // time start load the bike
            TheBikeProxy.ResetBikeLoadStartTime();

            bool callBack = true;

            // Only a missing bike or a different model leads to a rebuild; reselecting the current
            // model goes straight to the Explore state.
            if (TheBikeProxy.Bike == null || TheBikeProxy.Bike.Model != aModel.Id)
            {
                BikeConfiguration.Model TheBikeModelConfig = TheBikeProxy.BikeConfiguration.Models.Find((BikeConfiguration.Model m) => m.Name == aModel.Id);

                // When the model's asset bundle or prefab is already loaded, the default bike is
                // prepared here and the final notifications below are skipped.
                if (TheBikeModelConfig.AssetBundleLoaded || TheBikeModelConfig.PrefabLoaded)
                {
                    callBack = false;
                    TheBikeProxy.PrepareDefaultBike(TheBikeModelConfig);
                }

                SendNotification("ModelChanged");
            }

            ApplicationProxy TheApplicationProxy = (ApplicationProxy)Facade.RetrieveProxy("ApplicationProxy");
            TheApplicationProxy.State = ApplicationState.Explore;
            
            // Example: reselecting the current model leaves callBack true, so the indicator is
            // hidden, BikeModelChanged is sent and a Start event is tracked.
            if (callBack)
            {
                SendNotification("HideActivityIndicator", "MC");
                SendNotification("BikeModelChanged");

                Model.Proxies.Analytics.AnalyticsProxy.TrackEvent("Configurator", "Start", Model.Proxies.Analytics.AnalyticsProxy.GetVariantName(null));
            }
        }

       

        /// <summary>
        /// Reuses one scene object named LogoTemplateObject and creates it, inactive, from the
        /// LogoTemplate prefab the first time. Each model that passes through here gets this same
        /// object as its Logo, and the object's Image sprite is replaced on each selection.
        /// </summary>
        void SetupModelLogo(BikeConfiguration.Model aModel)
        {
            GameObject logoObject = GameObject.Find("LogoTemplateObject");

            if (logoObject == null)
            {
                GameObject l_LogoTemplatGO = Resources.Load<GameObject>("Prefabs/LogoTemplate");
                logoObject = GameObject.Instantiate(l_LogoTemplatGO);
                logoObject.name = "LogoTemplateObject";
                logoObject.SetActive(false);
            }

            TexturesProxy TheTexturesProxy = Facade.RetrieveProxy("TexturesProxy") as TexturesProxy;

            // A missing texture falls back to the default title texture, and the sprite covers the
            // whole texture.
            TheTexturesProxy.GetTexture(aModel.logoUrl, TextureType.Logo, false, null)
                .Then((texture) =>
                {
                if(texture == null)
                {
                    texture = Resources.Load<Texture2D>("Textures/default_title");
                }

                // The sprite is built with a centred pivot.
                Sprite TheSprite = Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0.5f, 0.5f));

                Image TheImage = logoObject.GetComponent<Image>();
                TheImage.sprite = TheSprite;
                aModel.Logo = logoObject;

                CheckModelLoaded(aModel, true);
                }).Catch(e =>
                {
                Debug.LogWarning(e);
                CheckModelLoaded(aModel, true);
            });
        }
    }
}
