using System.Collections;
using Alsanex.UnityLib.UI;
using Lorneren.Bikes.Model.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.UserMenu
{
	/// <summary>
	/// Menu of the shop list, configure, dealer and test ride buttons, reported by name through
	/// OnClick. The shop list button counts the items added to the bike; the configure button shows
	/// only in Explore, and kiosk mode hides the dealer and test ride buttons.
	/// </summary>
	public class UserMenuView : BaseButtonBehavior
	{
		private const string CONFIGURE_BUTTON_NAME = "ConfigureButton";
		private const string DEALER_BUTTON_NAME = "DealerButton";
		private const string TEST_RIDE_BUTTON_NAME = "TestRideButton";

		public Text CTADealerButtonLabel;
		public Text CTARideButtonLabel;
		/// <summary>
		/// Count on the shop list button, hidden while nothing is added.
		/// </summary>
		public Text ItemCounterLabel;

		private bool _IsKioskMode;
		private ApplicationState _State;

		public void SetKioskMode(bool aIsKioskMode)
		{
			_IsKioskMode = aIsKioskMode;
			UpdateButtons(true);
		}

		public void SetApplicationState(ApplicationState aState)
		{
			_State = aState;
			UpdateButtons(true);
		}

		/// <summary>
		/// With aAnimate the count pops up from 1.5 times its size.
		/// </summary>
		public void UpdateItemCounters(int aCount, bool aAnimate)
		{
			ItemCounterLabel.text = aCount.ToString();
			ItemCounterLabel.gameObject.SetActive(aCount > 0);

			StopCoroutine("PopCounter");
			ItemCounterLabel.transform.localScale = Vector3.one;
			if (aAnimate && aCount > 0 && gameObject.activeInHierarchy)
			{
				StartCoroutine("PopCounter");
			}
		}

		/// <summary>
		/// Runs again whenever the buttons are collected, so settings made before Start still
		/// apply.
		/// </summary>
		protected override void UpdateButtons(bool aImmediate)
		{
			base.UpdateButtons(aImmediate);
			SetButtonState(_State == ApplicationState.Explore, CONFIGURE_BUTTON_NAME);
			SetButtonState(!_IsKioskMode, DEALER_BUTTON_NAME);
			SetButtonState(!_IsKioskMode, TEST_RIDE_BUTTON_NAME);
		}

		private IEnumerator PopCounter()
		{
			const float theDuration = 0.3f;
			for (float theTime = 0f; theTime < theDuration; theTime += Time.deltaTime)
			{
				ItemCounterLabel.transform.localScale = Vector3.one * Mathf.Lerp(1.5f, 1f, theTime / theDuration);
				yield return null;
			}
			ItemCounterLabel.transform.localScale = Vector3.one;
		}
	}
}
