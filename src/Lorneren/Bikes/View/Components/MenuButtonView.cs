//
//  MenuButtonView, this view shows a button that is used to show the menu
//

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components
{
	public class MenuButtonView : BaseFadeTransitionBehavior
	{
		Button _Button = null;
		public BaseButtonBehavior.OnButtonClickType OnClick;
		bool _IsAnimating = false;
		/// <summary>
		/// The click listener is wired on the first Show only. Removing existing listeners first
		/// leaves this handler as the button's only listener.
		/// </summary>
		public override void Show(float aDuration = 0.3f, float aStartDelay = 0.6f)
		{	
			base.Show(aDuration, aStartDelay);
			
			if(_Button == null)
			{
				_Button = this.gameObject.GetComponent<Button>();

				_Button.onClick.RemoveAllListeners();
				_Button.onClick.AddListener ( () => HandleButtonClick ()  );
				
				
			}			
		}

		/// <summary>
		/// Marks the mouse as used by the UI before raising OnClick with "MenuButton". The event is
		/// skipped while _IsAnimating is set.
		/// </summary>
		protected virtual void HandleButtonClick()
		{
			Alsanex.UnityLib.Input.InputController.Instance.SetMouseUsedByUnityGUI();
			if(!_IsAnimating)
			{
				if(OnClick != null)
				{
					OnClick("MenuButton");
				}
			}
		}
	}
}
