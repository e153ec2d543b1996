/*
 * Terms panel that scrolls its content back to the top each time it finishes hiding, so it reopens
 * at the start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
	public class TermsPanel : Alsanex.UnityLib.UI.BaseButtonBehavior {
        public Text titleText;
        public Text bodyText1;
        public Text bodyText2;
        public ScrollRect ScrollRect;
        protected override void OnHideComplete ()
		{
			base.OnHideComplete ();
			ScrollRect.verticalNormalizedPosition = 1f;
		}
	}
}
