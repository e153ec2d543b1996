using System.Collections.Generic;
using Lorneren.ReviewTool.Model.VO;
using Lorneren.ReviewTool.View.Components;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.ReviewTool.View.Mediators
{
	/// <summary>
	/// Shows the dialogs asked for with ShowDialog, one at a time and in the order asked; a
	/// dialog stays open across state changes until one of its buttons is pressed.
	/// </summary>
	public class DialogMediator : Mediator
	{
		public new const string NAME = "DialogMediator";

		private Queue<DialogVO> _Dialogs = new Queue<DialogVO>();

		public DialogViewComponent View
		{
			get { return ViewComponent as DialogViewComponent; }
		}

		public override IEnumerable<string> ListNotificationInterests
		{
			get
			{
				return new List<string>
				{
					ApplicationNotifications.ShowDialog
				};
			}
		}

		public DialogMediator(DialogViewComponent aView) : base(NAME, aView)
		{
		}

		public override void OnRegister()
		{
			View.Hide();
			View.OnBtn1Click += View_OnBtn1Click;
			View.OnBtn2Click += View_OnBtn2Click;
		}

		public override void HandleNotification(INotification aNotification)
		{
			switch (aNotification.Name)
			{
				case ApplicationNotifications.ShowDialog:
					_Dialogs.Enqueue((DialogVO)aNotification.Body);
					// Only the first waiting dialog is shown; the others follow as each closes.
					if (_Dialogs.Count == 1)
					{
						View.Show(_Dialogs.Peek());
					}
					break;
			}
		}

		private void View_OnBtn1Click(int aDropdownValue)
		{
			Close().Btn1Callback?.Invoke(aDropdownValue);
			ShowNext();
		}

		private void View_OnBtn2Click(int aDropdownValue)
		{
			Close().Btn2Callback?.Invoke(aDropdownValue);
			ShowNext();
		}

		/// <summary>
		/// Closes the open dialog before its callback runs, so the callback may ask for another.
		/// </summary>
		private DialogVO Close()
		{
			View.Hide();
			return _Dialogs.Dequeue();
		}

		private void ShowNext()
		{
			if (_Dialogs.Count > 0 && !View.gameObject.activeSelf)
			{
				View.Show(_Dialogs.Peek());
			}
		}
	}
}
