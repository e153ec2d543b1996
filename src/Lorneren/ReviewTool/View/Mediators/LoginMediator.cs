using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.VO;
using Lorneren.ReviewTool.View.Components;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Mediator for the login form: shown in the Login state, it turns the form's login click
	/// into a log-in request.
	/// </summary>
	public class LoginMediator : BaseMediator
	{
		public new const string NAME = "LoginMediator";

		public LoginViewComponent View
		{
			get { return ViewComponent as LoginViewComponent; }
		}

		public LoginMediator(LoginViewComponent aView) : base(NAME, aView)
		{
		}

		/// <summary>
		/// The form is left as the scene has it until the first state change, so its Start has
		/// found the fades before Show uses them.
		/// </summary>
		public override void OnRegister()
		{
			ViewState = ApplicationState.Login;

			View.OnLoginClick += View_OnLoginClick;
		}

		private void View_OnLoginClick(string aEmail, string aPassword)
		{
			SendNotification(ApplicationNotifications.LogInUser, new UserVO(aEmail, aPassword));
		}
	}
}
