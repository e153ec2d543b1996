/*
 * A popup for a selected bike, with buttons to watch a video, remove the bike or download it. Show
 * runs the base Show and then InitButtons. Clicks arrive in HandleButtonClick, where "PopupLayer"
 * closes the popup and every other name goes to the base handler. Dispose deactivates the popup at
 * once, with no animation.
 */
using Lorneren.Bikes.Model;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.Analytics;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
    public class BikeSelectPopupView : BaseButtonBehavior
    {
        //=====================================//
        //  PUBLIC VARIABLES & ACCESSORS
        //=====================================//

        public Button WatchVideoButton;

        public Button RemoveBikeButton;

        public Button DownloadBikeButton;

        public Text WatchVideoText;

        public Text RemoveBikeText;

        public Text DownloadBikeText;

        public Button BlockLayerButton;

        public GameObject Popup;

        //=====================================//
        //  PUBLIC METHODS
        //=====================================//

        public void Populate()
        {
        }

        public void SetTitles(string aHeader, string aCategory)
        {
        }

        public void Dispose()
        {
            gameObject.SetActive(false);
            _IsVisible = false;
        }

        public override void Show(float aDuration = 0.2F, float aStartDelay = 0)
        {
            base.Show(aDuration, aStartDelay);
            // Buttons are set up again every time the popup is shown, after the base Show.
            InitButtons();
        }

        public override void Hide(float aDuration = 0.2F, float aEndDelay = 0)
        {
            base.Hide(aDuration, aEndDelay);
        }
        //=====================================//
        //  PROTECTED METHODS
        //=====================================//

        protected override void HandleButtonClick(string aName)
        {
            if (aName == "PopupLayer")
            {
                // Hides with the default 0.2 s duration.
                Hide();
            }
            else
            {
                base.HandleButtonClick(aName);
            }
        }
    }
}
