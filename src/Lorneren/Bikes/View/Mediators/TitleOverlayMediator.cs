/*
 * Keeps the title overlay in step with the application state, the current bike and the selected
 * feature. State and accessory-category notifications decide whether the overlay is visible, which
 * happens only in Explore or a config state, and then refresh the item it displays. Bike and
 * feature changes only refresh that item, and a loaded language rebuilds the overlay's item list
 * before refreshing it. UpdateComponent picks a logo, template or feature component plus title and
 * description for the effective state and hands them to ShowItem.
 */
using System;
using System.Collections.Generic;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.Model.VO.API;
using Lorneren.Bikes.View.Components;
using PureMVC.Interfaces;
using UnityEngine;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model;

namespace Lorneren.Bikes.View.Mediators
{
    public class TitleOverlayMediator : BaseMediator
    {
        public new const string NAME = "TitleOverlayMediator";

        /// <summary>
        /// Cast with as, so this is null when the view component is not a TitleOverlay; OnRegister
        /// only logs a warning in that case.
        /// </summary>
        public TitleOverlay TitleOverlay { get { return ViewComponent as TitleOverlay; } }

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    ApplicationNotifications.BikeFeatureChanged,
                    ApplicationNotifications.BikeChanged,
                    ApplicationNotifications.ApplicationStateChanged,
					ConfigurationNotifications.ACCESSORY_CATEGORY_ID_CHANGED,
                    LocalizationNotifications.LanguageLoaded
                };
            }
        }

        public TitleOverlayMediator(TitleOverlay aFeatureDetails) : base(NAME, aFeatureDetails) { }

        #region Overrides

        public override void OnRegister()
        {
            if (TitleOverlay == null)
            {
                Debug.LogWarning("No TitleOverlay assigned.");
                return;
            }
        }

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
				// A category change re-runs the same visibility check as a state change, so
				// switching category inside a config state also refreshes the title.
				case ConfigurationNotifications.ACCESSORY_CATEGORY_ID_CHANGED:
                case ApplicationNotifications.ApplicationStateChanged:
                    {
                        if (TheApplicationProxy.State == ApplicationState.Explore || ApplicationProxy.IsConfigState(TheApplicationProxy.State))
                        {
                            TitleOverlay.Show(0.3F);
                            UpdateComponent();
                        }
                        else
                        {
                            // The item is cleared first and then the overlay is hidden with the
                            // same 0.3 argument used for Show.
                            TitleOverlay.ClearItem();
                            TitleOverlay.Hide(0.3F);
                        }

                        break;
                    }
				// These refresh the item whatever the state is; visibility stays as the last state
				// notification left it.
				case ApplicationNotifications.BikeFeatureChanged:
                case ApplicationNotifications.BikeChanged:
                    UpdateComponent();
                    break;
                case LocalizationNotifications.LanguageLoaded:
                    {
                        // Rebuilds the item list and then the current item, but only while the
                        // overlay is meant to be visible; in other states nothing happens here.
                        if (TheApplicationProxy.State == ApplicationState.Explore || ApplicationProxy.IsConfigState(TheApplicationProxy.State))
                        {
                            UpdateComponents();
                            UpdateComponent();
                        }
                        break;
                    }
            }

        }

        #endregion

        /// <summary>
        /// Collects the features of every variant of every model, in model order and then variant
        /// order, and passes the combined list to CreateItems. A model whose GetVariants returns
        /// null adds nothing. Only the ID of each entry's value is used.
        /// </summary>
        private void UpdateComponents()
        {
            var models = TheProductDataProxy.Models;
            var features = new List<FeatureVO>();

            foreach (var model in models)
            {
                var variants = TheProductDataProxy.GetVariants(model);

                if (variants != null)
                {
                    foreach (var varKvpm in variants)
                    {
                        features.AddRange(TheBikeProxy.GetFeatures(varKvpm.Value.ID));
                    }
                }
            }

            TitleOverlay.CreateItems(features);
        }

        private void UpdateComponent()
        {
            // Defaults for when no bike is loaded or the state has no case below: a null element
            // and empty texts, which end up shown as the title "N/A".
            var uiElement = default(GameObject);

            string titleText = "";
            string descriptionText = "";
            string itemIdText = "";
            bool isFeature = false;

            if (TheBikeProxy.Bike != null)
            {
                var currentState = TheApplicationProxy.State;
                // ConfigureDetails has no title of its own and shows the title of the base state
                // that the configure proxy records for it.
                if (currentState == ApplicationState.ConfigureDetails)
                {
                    currentState = TheConfigureProxy.ConfigureDetailsBaseState;
                }

                switch (currentState)
                {
                    case ApplicationState.RangeMenu:
                    case ApplicationState.RangeSelect:
                        // Range states clear the item here, but ShowItem at the end still runs
                        // with a null element and the title "N/A".
                        TitleOverlay.ClearItem();
                        break;

                    case ApplicationState.Configure:
                        {
                            // Uses the logo of the configured model whose Name equals the current
                            // variant's model name.
                            uiElement = TheBikeProxy.BikeConfiguration.Models.Find(aBike => aBike.Name == TheBikeProxy.Bike.Variant.Model).Logo;
                            titleText = TheBikeProxy.Bike.Variant.Model;
                            break;
                        }

                    case ApplicationState.Explore:
                        var feature = TheBikeProxy.GetFeature();

                        // With a selected feature the overlay shows its component, texts and id
                        // over a background, with isFeature set to true; without one it falls back
                        // to the model logo and title and hides the background.
                        if (feature != null)
                        {
                            uiElement = feature.UIComponent;
                            titleText = feature.TitleText;
                            descriptionText = feature.DescriptionText;
                            itemIdText = feature.Id;
                            isFeature = true;

                            TitleOverlay.ShowBackground();
                        }
                        else
                        {
                            uiElement = TheBikeProxy.BikeConfiguration.Models.Find(aBike => aBike.Name ==  TheBikeProxy.Bike.Variant.Model).Logo;
                            titleText = TheBikeProxy.Bike.Variant.Model;
                            TitleOverlay.HideBackground();
                        }
                        break;

                    case ApplicationState.ConfigurePacksList:
                        {
                            titleText = LanguageUtilities.GetText("APP_CONFIGURATION_BROWSE_PACKS", "N/A");
                            uiElement = TheBikeProxy.BikeConfiguration.ConfigurationTitleTemplate;
                            break;
                        }

                    case ApplicationState.ConfigurePacksDetail:
                        {
                            titleText = TheConfigureProxy.CurrentPack.Description;
                            uiElement = TheBikeProxy.BikeConfiguration.ConfigurationTitleTemplate;
                            break;
                        }

                    case ApplicationState.ConfigureCategoryList:
                        {
                            // When no category matches the current ID, the title stays empty and
                            // becomes "N/A", but the configuration template is still used.
                            var aAccCatItem = TheConfigureProxy.GetAccessoryCategoryItemByID(TheConfigureProxy.CurrentAccessoryCategoryID);
                            if(aAccCatItem != null)
                            {
                                titleText = aAccCatItem.CategoryName;
                            }

                            uiElement = TheBikeProxy.BikeConfiguration.ConfigurationTitleTemplate;
                            break;
                        }

                    case ApplicationState.ConfigureColor:
                        {
                            titleText = TheBikeProxy.Bike.Color.Name;
                            // A description appears only for a priced colour, as a separator
                            // followed by the formatted price; a price of 0 gives an empty
                            // description.
                            descriptionText = TheBikeProxy.Bike.Color.Price > 0 ? "  /  " + LanguageUtilities.GetFormattedPrice(TheBikeProxy.Bike.Color.Price, true) : "";
                            uiElement = TheBikeProxy.BikeConfiguration.ConfigurationColourTitleTemplate;
                            // Here itemIdText is the fixed string "Colour", not an item id.
                            itemIdText = "Colour";
                            break;
                        }
                }
            }

            // Any state that left the title empty, including the no-bike case, shows "N/A"; the
            // title is upper-cased before display.
            if (string.IsNullOrEmpty(titleText)) { titleText = "N/A"; }
            if (string.IsNullOrEmpty(descriptionText)) { descriptionText = ""; }

            TitleOverlay.ShowItem(uiElement, titleText.ToUpper(), descriptionText, itemIdText, isFeature);
        }
    }
}
