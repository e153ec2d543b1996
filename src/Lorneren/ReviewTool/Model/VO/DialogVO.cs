using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.Model.VO
{
	/// <summary>
	/// Content of one dialog: texts, which of the two buttons and the dropdown show, and what each
	/// button does. A callback gets the selected dropdown index; a null callback only closes.
	/// </summary>
	public class DialogVO
	{
		public string Title { get; set; }
		public string Body { get; set; }

		public bool Btn1Active { get; set; }
		public string Btn1Label { get; set; }
		public Action<int> Btn1Callback { get; set; }

		public bool Btn2Active { get; set; }
		public string Btn2Label { get; set; }
		public Action<int> Btn2Callback { get; set; }

		public bool DropdownActive { get; set; }
		public List<Dropdown.OptionData> DropDownOptions { get; set; }
	}
}
