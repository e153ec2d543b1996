/*
 * Shared UI colors with alpha left at 1; each channel is a byte value divided by 255.
 */
using UnityEngine;

namespace Lorneren.ReviewTool.Model.Enums
{
	public static class Colors
	{
		public static Color LORNEREN_RED			= new Color(204f/255, 0/255,0/255);

		public static Color BUTTON_GREY_LIGHT	= new Color(248f/255, 248f/255, 248f/255);
		public static Color BUTTON_GREY_DARK	= new Color(206f/255, 203f/255, 203f/255);
	}
}
