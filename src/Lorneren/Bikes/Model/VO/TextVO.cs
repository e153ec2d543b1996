/*
 * Binds a text key to a UI Text element with an upper-case flag.
 */
using System;
using UnityEngine.UI;

namespace Lorneren.Bikes.Model.VO
{
	public class TextVO
	{
		public Text TextElement { get; set; }
		public bool IsUpperCase { get; set; }
		public string Key { get; set; }

		public TextVO(string key, Text textElement, bool isUpperCase = false)
		{
			Key = key;

			// Key is stored before this check, and a null element throws ArgumentException.
			if (textElement == null) throw new ArgumentException("Parameter cannot be null", "textElement");

			TextElement = textElement;
			IsUpperCase = isUpperCase;
		}
	}
}
