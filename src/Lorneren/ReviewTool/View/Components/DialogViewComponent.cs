/*
 * Fills and shows a modal dialog from a DialogVO, and raises an event for a click on either
 * button, carrying the dropdown's selected index. Each new dialog needs its own call to Show, and
 * Hide only deactivates it.
 */
using Lorneren.ReviewTool.Model.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// A modal dialog with a title, a text, up to two buttons and an optional dropdown. Each
	/// button reports the dropdown's selected index.
	/// </summary>
	public class DialogViewComponent : MonoBehaviour
	{
		public delegate void ButtonClickDelegate(int aDropdownValue);

		public event ButtonClickDelegate OnBtn1Click;
		public event ButtonClickDelegate OnBtn2Click;

		public Text title;
		public Text body;
		public Button btn1;
		public Text btn1Label;
		public Button btn2;
		public Text btn2Label;
		public Dropdown dropdown;

		private void Awake()
		{
			// The index is read at click time, so it is the user's latest choice; while the
			// dropdown is hidden it keeps whatever value it last held.
			btn1.onClick.AddListener(() => OnBtn1Click?.Invoke(dropdown.value));
			btn2.onClick.AddListener(() => OnBtn2Click?.Invoke(dropdown.value));
		}

		public void Show(DialogVO aDialog)
		{
			title.text = aDialog.Title;
			body.text = aDialog.Body;

			btn1.gameObject.SetActive(aDialog.Btn1Active);
			btn1Label.text = aDialog.Btn1Label;
			btn2.gameObject.SetActive(aDialog.Btn2Active);
			btn2Label.text = aDialog.Btn2Label;

			dropdown.gameObject.SetActive(aDialog.DropdownActive);
			if (aDialog.DropdownActive)
			{
				dropdown.options = aDialog.DropDownOptions;
				// Resets the dropdown to the first option so a previous dialog's choice does not
				// carry over.
				dropdown.value = 0;
			}

			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
