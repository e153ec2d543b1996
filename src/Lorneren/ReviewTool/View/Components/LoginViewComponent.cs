/*
 * Login panel. Start hooks the button to LoginClick, caches the three fade components and shows
 * the version string. Show activates the panel and fades the controls in, while LoginClick raises
 * OnLoginClick with the typed username and password and does nothing when no handler is
 * subscribed.
 */
using Lorneren.ReviewTool.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components {
	public class LoginViewComponent : MonoBehaviour, IViewComponent {
		public delegate void LoginClickDelegate ( string user, string pass );
		public delegate void LoginErrorDelegate ();
		public event LoginClickDelegate OnLoginClick;
        
		public InputField usernameInput;
		public InputField passwordInput;
		public Button loginButton;
		public Text VersionLabel;

		private CanvasGroupAlphaTweenComponent userFade, passFade, loginFade;

		private void Start () {
			loginButton.onClick.AddListener( LoginClick );

			// The input fades are found on the field or any parent, but the button's fade only on
			// the button itself.
			userFade = usernameInput.GetComponentInParent<CanvasGroupAlphaTweenComponent>();
			passFade = passwordInput.GetComponentInParent<CanvasGroupAlphaTweenComponent>();
			loginFade = loginButton.GetComponent<CanvasGroupAlphaTweenComponent>();

			if(VersionLabel != null) {
                VersionLabel.text = Config.ReviewToolVersionString;
            } 
		}	

		public void Show () {
			gameObject.SetActive(true);
			// Show can run before Start on a panel that was inactive, so the fades are looked up
			// here if they are not cached yet.
			if(userFade == null || passFade == null || loginFade == null) {
				userFade = usernameInput.GetComponentInParent<CanvasGroupAlphaTweenComponent>();
				passFade = passwordInput.GetComponentInParent<CanvasGroupAlphaTweenComponent>();
				loginFade = loginButton.GetComponent<CanvasGroupAlphaTweenComponent>();
			}
			userFade.FromTo(0,1,0.25f,0.1f);
			passFade.FromTo(0,1,0.25f,0.2f);
			loginFade.FromTo(0,1,0.25f,0.3f);
		}
		public void Hide () {
			gameObject.SetActive(false);
		}

		public void LoginClick () {
			if(OnLoginClick != null) OnLoginClick(usernameInput.text, passwordInput.text);
		}
	}
}
