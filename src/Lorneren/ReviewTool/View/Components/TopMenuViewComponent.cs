using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// The bar at the top: menu, session list, logout and exit buttons and the signed-in user's
	/// name. It raises an event per button and shows or hides single controls on request.
	/// </summary>
	public class TopMenuViewComponent : MonoBehaviour, IViewComponent
	{
		public delegate void ButtonClickDelegate();

		public event ButtonClickDelegate OnMenuClick;
		public event ButtonClickDelegate OnSessionListClick;
		public event ButtonClickDelegate OnLogoutClick;
		public event ButtonClickDelegate OnExitClick;

		public Button menuButton;
		public Button sessionListButton;
		public Button logoutButton;
		public Button exitButton;
		public Text userName;

		private void Awake()
		{
			menuButton.onClick.AddListener(() => OnMenuClick?.Invoke());
			sessionListButton.onClick.AddListener(() => OnSessionListClick?.Invoke());
			logoutButton.onClick.AddListener(() => OnLogoutClick?.Invoke());
			exitButton.onClick.AddListener(() => OnExitClick?.Invoke());
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void SetUserName(string aName)
		{
			userName.text = aName;
		}

		public void SetSessionListActive(bool aActive)
		{
			sessionListButton.gameObject.SetActive(aActive);
		}

		public void SetLogoutActive(bool aActive)
		{
			logoutButton.gameObject.SetActive(aActive);
		}

		public void SetUsernameActive(bool aActive)
		{
			userName.gameObject.SetActive(aActive);
		}
	}
}
