using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// The feedback dialog: the item's title, the decision being made, a screenshot of the scene,
	/// a comment field and an optional reference image, with send and cancel buttons.
	/// </summary>
	public class AnnotationViewComponent : MonoBehaviour, IViewComponent
	{
		public delegate void SendDelegate(string aComment);
		public delegate void ButtonClickDelegate();

		public event SendDelegate OnSend;
		public event ButtonClickDelegate OnCancel;
		public event ButtonClickDelegate OnPickReference;

		public Text title;
		public Text status;
		public RawImage screenshot;
		public InputField commentInput;
		public Button sendButton;
		public Button cancelButton;
		public Button referenceButton;
		public RawImage referenceImage;

		private void Awake()
		{
			sendButton.onClick.AddListener(() => OnSend?.Invoke(commentInput.text));
			cancelButton.onClick.AddListener(() => OnCancel?.Invoke());
			referenceButton.onClick.AddListener(() => OnPickReference?.Invoke());
		}

		/// <summary>
		/// Fills the dialog for a new decision; the comment and reference image start empty.
		/// </summary>
		public void SetContent(string aTitle, string aStatus, Texture aScreenshot)
		{
			title.text = aTitle;
			status.text = aStatus;
			screenshot.texture = aScreenshot;
			commentInput.text = "";
			SetReferenceImage(null);
		}

		public void SetReferenceImage(Texture aImage)
		{
			referenceImage.texture = aImage;
			referenceImage.gameObject.SetActive(aImage != null);
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
