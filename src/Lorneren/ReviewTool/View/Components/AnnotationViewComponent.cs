using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// The feedback dialog: the item's title, the decision being made, a screenshot of the scene
	/// and a comment field, with send and cancel buttons.
	/// </summary>
	public class AnnotationViewComponent : MonoBehaviour, IViewComponent
	{
		public delegate void SendDelegate(string aComment);
		public delegate void ButtonClickDelegate();

		public event SendDelegate OnSend;
		public event ButtonClickDelegate OnCancel;

		public Text title;
		public Text status;
		public RawImage screenshot;
		public InputField commentInput;
		public Button sendButton;
		public Button cancelButton;

		private void Awake()
		{
			sendButton.onClick.AddListener(() => OnSend?.Invoke(commentInput.text));
			cancelButton.onClick.AddListener(() => OnCancel?.Invoke());
		}

		/// <summary>
		/// Fills the dialog for a new decision; the comment starts empty.
		/// </summary>
		public void SetContent(string aTitle, string aStatus, Texture aScreenshot)
		{
			title.text = aTitle;
			status.text = aStatus;
			screenshot.texture = aScreenshot;
			commentInput.text = "";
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
