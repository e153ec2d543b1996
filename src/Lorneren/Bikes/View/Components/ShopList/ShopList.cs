using System.Collections.Generic;
using Alsanex.UnityLib.Input;
using Alsanex.UnityLib.UI;
using Lorneren.Bikes.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components.ShopList
{
	/// <summary>
	/// Shop list of the configured bike: the bike and colour rows, one row per item with its price
	/// and the total, plus close, dealer, test ride and share buttons reported by name through
	/// OnClick. Kiosk mode hides the dealer and test ride buttons.
	/// </summary>
	public class ShopList : BaseButtonBehavior
	{
		public const string CLOSE_BUTTON_NAME = "CloseButton";
		public const string DEALER_BUTTON_NAME = "DealerButton";
		public const string TEST_RIDE_BUTTON_NAME = "TestRideButton";
		public const string SHARE_BUTTON_NAME = "ShareButton";

		public Text myBike;
		public Text itemOrItems;
		public Text ContactText;
		public Text BookText;
		public Text ShareText;

		public Text BikeTitle;
		public Text BikePrice;
		public Text TotalPrice;
		public Text ColorTitle;
		public Text ColorPrice;
		public Image ColorIcon;
		public Image Background;

		/// <summary>
		/// Inactive row next to where the rows go: a Button with the child Texts Title, Price and
		/// Action.
		/// </summary>
		public Button ItemTemplate;

		public OnShopListItemClick OnShopItemClick;

		private List<Button> _Items = new List<Button>();
		private bool _IsKioskMode;

		/// <summary>
		/// Starts hidden, as the share dialog does; the mediator shows it in the ShopList state.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			Hide(0f, 0f);
		}

		public void SetKioskMode(bool aIsKioskMode)
		{
			_IsKioskMode = aIsKioskMode;
			UpdateButtons(true);
		}

		public void SetBackgroundImage(Sprite aSprite)
		{
			Background.sprite = aSprite;
		}

		public void UpdateList(List<ShopListItem> aItems)
		{
			foreach (Button theRow in _Items)
			{
				Destroy(theRow.gameObject);
			}
			_Items.Clear();

			foreach (ShopListItem theItem in aItems)
			{
				Button theRow = Instantiate(ItemTemplate, ItemTemplate.transform.parent);
				theRow.name = theItem.ID;
				theRow.transform.Find("Title").GetComponent<Text>().text = theItem.Title;
				theRow.transform.Find("Price").GetComponent<Text>().text = theItem.Price;
				// An item on the bike is offered for removal, one taken off it for adding back.
				theRow.transform.Find("Action").GetComponent<Text>().text = LanguageUtilities.GetText(theItem.IsOption ? "APP_CONFIGURATION_REMOVE" : "APP_CONFIGURATION_ADD").ToUpper();

				// Each closure keeps its own item, so every row reports its own ID.
				ShopListItem theClickedItem = theItem;
				theRow.onClick.AddListener(() => HandleItemClick(theClickedItem));
				theRow.gameObject.SetActive(true);
				_Items.Add(theRow);
			}
		}

		public void UpdatePrice(string aPrice)
		{
			TotalPrice.text = aPrice;
		}

		public void UpdateBikeType(string aTitle, string aPrice)
		{
			BikeTitle.text = aTitle;
			BikePrice.text = aPrice;
		}

		public void UpdateColorItem(ShopListItem aItem)
		{
			ColorTitle.text = aItem.Title;
			ColorPrice.text = aItem.Price;
			ColorIcon.sprite = aItem.Image;
		}

		/// <summary>
		/// Runs again whenever the buttons are collected, so kiosk mode set before Start still
		/// applies.
		/// </summary>
		protected override void UpdateButtons(bool aImmediate)
		{
			base.UpdateButtons(aImmediate);
			SetButtonState(!_IsKioskMode, DEALER_BUTTON_NAME);
			SetButtonState(!_IsKioskMode, TEST_RIDE_BUTTON_NAME);
		}

		private void HandleItemClick(ShopListItem aItem)
		{
			InputController.Instance.SetMouseUsedByUnityGUI();
			if (OnShopItemClick != null)
			{
				OnShopItemClick(aItem.ID, aItem.IsOption);
			}
		}
	}
}
