using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// One row of the review item list: a button that selects the item, with its title, status
	/// icon and feedback count, and a second button that opens the item's feedback.
	/// </summary>
	public class ReviewItemComponent : Button
	{
		public delegate void FeedbackClickDelegate();

		public event FeedbackClickDelegate OnFeedbackClick;

		public string SID;

		public Text label;
		public Text feedbackCount;
		public Button feedbackButton;
		public Image statusIcon;
		public GameObject activeIndicator;

		protected override void Awake()
		{
			base.Awake();
			feedbackButton.onClick.AddListener(() => OnFeedbackClick?.Invoke());
		}

		public void SetLabel(string aLabel)
		{
			label.text = aLabel;
		}

		/// <summary>
		/// The feedback button is only usable when there is feedback to show.
		/// </summary>
		public void SetFeedbackCount(int aCount)
		{
			feedbackCount.text = aCount.ToString();
			feedbackButton.interactable = aCount > 0;
		}

		public void SetStatusIcon(Texture2D aTexture)
		{
			// A null texture (no decision yet) hides the icon.
			statusIcon.enabled = (aTexture != null);
			if (aTexture == null)
				return;

			statusIcon.sprite = Sprite.Create(aTexture, new Rect(0f, 0f, aTexture.width, aTexture.height), Vector2.zero);
		}

		public void SetActiveState(bool aActive)
		{
			activeIndicator.SetActive(aActive);
		}
	}
}
