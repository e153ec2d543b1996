/*
 * Runs the onboarding screen while the application is in the OnBoarding state. On entering it, the
 * view is reset and shown and an activity indicator is raised. The first onboarding id the proxy
 * allows is chosen, and its content is localised and handed to the view; if none is allowed, the
 * skip path runs at once. The view reports back through its prepared and skip callbacks. These
 * hide the indicators, record an analytics event, save the onboarding as shown and ask
 * TheApplicationProxy to leave the state.
 */
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.Model.VO.API;
using PureMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using Lorneren.Bikes.Model;

namespace Lorneren.Bikes.View.Mediators
{
    public class OnBoardingMediator : BaseMediator
    {
        public new const string NAME = "OnBoardingMediator";

        public override IEnumerable<string> ListNotificationInterests
        {
            get
            {
                return new List<string>()
                {
                    "ApplicationStateChanged"
                };
            }
        }
        /// <summary>
        /// Id of the onboarding in use; it is null when neither candidate can be shown and is then
        /// passed as null to SaveOnBoarding.
        /// </summary>
        protected string _CurrentOntboarding;

        public OnBoardingView View
        {
            get { return ViewComponent as OnBoardingView; }
        }

        public OnBoardingMediator(OnBoardingView aView) : base(NAME, aView)
        {
        }

        public override void OnRegister()
        {
            // ShowView(false) hides any attached view, and the view callbacks are wired only when
            // a view is present.
            ShowView(false);

            if (View != null)
            {
                View.Hide(0f, 0f);
                View.OnVideoIsPrepared = HandleVideoPrepared;
                View.OnSkipClick = HandleSkip;
            }
        }

        public override void HandleNotification(INotification aNotification)
        {
            switch (aNotification.Name)
            {
                case "ApplicationStateChanged":
                    CheckViewState();                    
                    break;
            }
        }

        private void CheckViewState()
        {
            // Runs on every state change, so the view is hidden outside OnBoarding and rebuilt
            // from scratch each time OnBoarding is entered.
            ShowView(TheApplicationProxy.State == ApplicationState.OnBoarding);
        }

        private void ShowView(bool aShow)
        {
            if (View != null)
            {
                if (aShow)
                {
                    View.Dispose();
                    View.Show(.2f, 0f);

                    SendNotification("ShowActivityIndicator", "OB");

                    _CurrentOntboarding = null;

                    // onboarding1 takes priority; for example, if it can no longer be shown but
                    // onboarding2 can, onboarding2 is used.
                    if (TheOnBoardingProxy.CanShowOnBoarding("onboarding1"))
                    {
                        _CurrentOntboarding = "onboarding1";
                    }
                    else if (TheOnBoardingProxy.CanShowOnBoarding("onboarding2"))
                    {
                        _CurrentOntboarding = "onboarding2";
                    }

                    if(_CurrentOntboarding == null )
                    {
                        // no video would load, fire the handler straigth away
                        HandleSkip(true);
                        return;
                    }
                    else
                    {   
                        OnBoardingVO onBoardingVo = TheOnBoardingProxy.GetOnBoardingById(_CurrentOntboarding);

                        // Foreach because content can not be null.
                        foreach (OnBoardingContentVO content in onBoardingVo.Content)
                        {
                            // Missing translations fall back to "N/A" for titles and descriptions
                            // and to "SKIP" for the skip label.
                            content.TitleLocalized = LanguageUtilities.GetText(content.Title, "N/A");
                            content.DescriptionLocalized = LanguageUtilities.GetText(content.Description, "N/A");
                        }

                        View.Populate(onBoardingVo, LanguageUtilities.GetText("APP_ONBOARDING_SKIP", "SKIP"));
                    }
                }
                else
                {
                    View.Hide(0f, 0f);
                }
            }
        }

        private void HandleVideoPrepared()
        {
            // Hides both this screen's "OB" indicator and the "MC" indicator raised by
            // ModelControllerMediator during a model reload.
            SendNotification("HideActivityIndicator", "OB");
            SendNotification("HideActivityIndicator", "MC");
        }

        private void HandleSkip(bool aOnboardingFailed)
        {
            // Fallback in case completed event isn't thrown by video player.
            HandleVideoPrepared();

            // Track skip event.
            AnalyticsProxy.TrackEvent("OnBoarding", View.HasWatchedOnboarding() ? "OnBoardingWatched" : "OnBoardingSkip", "1");
            // The analytics label depends on whether the view reports the onboarding as watched;
            // aOnboardingFailed goes only to ExitOnBoardingStateReset and is true when no
            // onboarding was available.
            TheOnBoardingProxy.SaveOnBoarding(_CurrentOntboarding);

            TheApplicationProxy.ExitOnBoardingStateReset(aOnboardingFailed);
        }        
    }
}
