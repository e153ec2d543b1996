/*
 * Tracks the application's current screen state and its history, and broadcasts each change to the
 * rest of the app through PureMVC notifications. Setting State records the old value in the
 * history, adjusts screen orientation for the new state, and may then swap the state for
 * OnBoarding when the onboarding proxy allows it. Exiting onboarding goes back through
 * ExitOnBoardingStateReset, which uses the state saved when onboarding began. Menu and Category
 * are simpler values that only notify when they change, and GetLastState walks the history to find
 * a state to go back to.
 */
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Lorneren.Bikes.View.Enums;
using Alsanex.UnityLib.Utilities.Logging;
using PureMVC.Patterns;
using System.Collections.Generic;
using UnityEngine;

namespace Lorneren.Bikes.Model.Proxies
{
    public class ApplicationProxy : BaseProxy
    {
        public new const string NAME = "ApplicationProxy";

        /// <summary>
        /// The state this proxy reports. CheckOnBoarding can overwrite it straight to OnBoarding,
        /// which skips the history step.
        /// </summary>
        ApplicationState _State;
        MenuState _MenuState = MenuState.Close;
        BikeCategory _Category = BikeCategory.SuperSport;
        /// <summary>
        /// The state that ExitOnBoardingStateReset returns to. It is None until onboarding has
        /// started once, and after each exit it falls back to RangeMenu.
        /// </summary>
        ApplicationState _ExitOnBoardingState = ApplicationState.None;
        /// <summary>
        /// Grows by one entry per real state change. It is created on first use, so GetLastState
        /// has to handle null.
        /// </summary>
        List<ApplicationState> _history;
        ScreenOrientation _currentOrientation = ScreenOrientation.Portrait;
        int _BikeIndex = 0;
        /// <summary>
        /// Only the Explore onboarding branch sets this to true. From then on CheckOnBoarding
        /// returns false at once until ResetOnBoardingState clears it.
        /// </summary>
        bool _HasFinishedOnBoarding = false;

        public ApplicationBehaviour ApplicationBehaviour
        {
            get { return Data as ApplicationBehaviour; }
        }

        /// <summary>
        /// Goes through the State setter, so history, orientation and notifications all run. For
        /// example, if the saved state is Explore and aOnBoardingFailed is false, the app returns
        /// to Explore and the saved state becomes RangeMenu.
        /// </summary>
        public void ExitOnBoardingStateReset(bool aOnBoardingFailed)
        {
            State = aOnBoardingFailed ? ApplicationState.RangeMenu : _ExitOnBoardingState;
            _ExitOnBoardingState = ApplicationState.RangeMenu;
        }
        public void ResetOnBoardingState()
        {
            _HasFinishedOnBoarding = false;
            TheOnBoardingProxy.ResetOnBoarding();
        }

        public ApplicationState State
        {
            get { return _State; }
            set {
                // Assigning the current value does nothing: no history entry and no notification.
                if (_State != value) {
                    if (_history == null)
                        _history = new List<ApplicationState>();

                    _history.Add(_State);
                    _State = value;

                    // Orientation is checked before onboarding. SetScreenOrientation runs
                    // CheckOnBoarding itself, so the redirect to OnBoarding can already happen
                    // here and suppress the orientation notification.
                    CheckScreenOrientation();
                    CheckOnBoarding();

					// This reads _State after any onboarding redirect. If the state became
					// OnBoarding, no FPS event is tracked.
					if(_State == ApplicationState.Explore || IsConfigState(_State)) {
						AnalyticsProxy.TrackEvent("AppStats", "FPS", ApplicationBehaviour.Instance.GetFPS());
					}

                    // Listeners receive the possibly redirected state. Entering RangeMenu with
                    // onboarding1 available reports OnBoarding, not RangeMenu.
                    SendNotification ("ApplicationStateChanged", _State);
					
					AnalyticsProxy a = TheAnalyticsProxy;
					if(a != null) { a.LogPage(AnalyticsProxy.GetScreenName()); }
                }
            }
        }

        public MenuState Menu
        {
            get { return _MenuState; }
            set {
                if (_MenuState != value) {
                    _MenuState = value;
                    SendNotification ("MenuStateChanged", _MenuState);
                }
            }
        }

        public BikeCategory Category
        {
            get { return _Category; }
            set {
                if (_Category != value) {
                    _Category = value;
                    SendNotification ("CategoryChanged", _Category);
                }
            }
        }

        public int BikeIndex
        {
            get { return _BikeIndex; }
            set
            {
                // Unlike the other properties, this setter sends no notification.
                if (_BikeIndex != value) _BikeIndex = value;
            }
        }

        public ApplicationProxy(ApplicationBehaviour aApplicationBehaviour) : base(NAME, aApplicationBehaviour)
        {
            
        }

        /// <summary>
        /// Walks the history from newest to oldest, skipping ShopList and any entry equal to the
        /// current state. For example, history [None, RangeMenu, Explore, ShopList] with current
        /// Configure returns Explore. An empty or missing history returns RangeMenu.
        /// </summary>
        public ApplicationState GetLastState()
        {
            int lCurrentIndex = (_history != null) ? _history.Count : 0;
            while (lCurrentIndex-- > 0) {
                if (_history[lCurrentIndex] != ApplicationState.ShopList && _history[lCurrentIndex] != State) return _history[lCurrentIndex];
            }
            return ApplicationState.RangeMenu;
        }

        #region "Screen Orientation Management"
        public void StartCoroutine( System.Collections.IEnumerator aEnumerator )
        {
            ApplicationBehaviour.StartCoroutine( aEnumerator );
        }
        public static bool IsConfigState(ApplicationState applicationState)
        {
            switch (applicationState)
            {
                case ApplicationState.Configure:
                case ApplicationState.ConfigureColor:
                case ApplicationState.ConfigureDetails:
                case ApplicationState.ConfigurePacksDetail:
                case ApplicationState.ConfigurePacksList:
                case ApplicationState.ConfigureCategoryList:
                case ApplicationState.ConfigExterior:
                case ApplicationState.ConfigInterior:
                case ApplicationState.ConfigAccessories:
                case ApplicationState.ConfigPacks:
                case ApplicationState.ConfigSummary:
                case ApplicationState.MyBike:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Compares pixel dimensions, not Screen.orientation, so it reflects the actual screen
        /// shape.
        /// </summary>
        public bool IsLandscapeOrientation()
        {
            return Screen.width > Screen.height;
        }
        public ScreenOrientation GetScreenOrientation()
        {
            return _currentOrientation;
        }
        /// <summary>
        /// With aForceUpdate false, the stored and device orientation stay as they are and only the
        /// onboarding check and notification run. The notification is skipped when CheckOnBoarding
        /// switches to onboarding.
        /// </summary>
        public void SetScreenOrientation(ScreenOrientation aOrientation, bool aForceUpdate = true)
        {
            if (aForceUpdate)
            {
                _currentOrientation = aOrientation;
                Screen.orientation = aOrientation;
            }
            if (!CheckOnBoarding()) SendNotification("ScreenOrientationChanged", aOrientation);
        }
        protected void CheckScreenOrientation()
        {
            // Range screens force Portrait, while None and Explore allow AutoRotation. For other
            // states, a device already in landscape is re-applied so that _currentOrientation
            // records it. Portrait is otherwise left untouched.
            if (_State == ApplicationState.RangeMenu || _State == ApplicationState.RangeSelect || _State == ApplicationState.AccessoriesCatalogue) {
                SetScreenOrientation(ScreenOrientation.Portrait);
            }
            else if (_State == ApplicationState.None || _State == ApplicationState.Explore) {
                SetScreenOrientation(ScreenOrientation.AutoRotation);
            }
            else if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                SetScreenOrientation(Screen.orientation);
            }
        }
        #endregion

        #region "OnBoarding Management"
        /// <summary>
        /// Returns true when it has moved the app into onboarding. The RangeMenu branch writes
        /// _State directly, so no extra history entry or notification comes from here. The Explore
        /// branch also requires a landscape-shaped screen.
        /// </summary>
        protected bool CheckOnBoarding()
        {
            if (_HasFinishedOnBoarding) return false;
            if (_State == ApplicationState.RangeMenu && TheOnBoardingProxy.CanShowOnBoarding("onboarding1"))
            {
                _ExitOnBoardingState = _State;
                _State = ApplicationState.OnBoarding;
                return true;
            }
            if (_State == ApplicationState.Explore && TheOnBoardingProxy.CanShowOnBoarding("onboarding2") && IsLandscapeOrientation())
            {
                _ExitOnBoardingState = _State;
                // This re-enters the State setter. Explore is pushed onto the history and
                // OnBoarding is notified, and then the outer setter carries on with _State already
                // set to OnBoarding.
                State = ApplicationState.OnBoarding;
                _HasFinishedOnBoarding = true;
                // Explore has just requested AutoRotation. When Screen.orientation reports a
                // landscape side, that side is assigned explicitly while the onboarding is shown.
                if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight) Screen.orientation = Screen.orientation;
                return true;
            }
            return false;
        }
        #endregion
    }
}
