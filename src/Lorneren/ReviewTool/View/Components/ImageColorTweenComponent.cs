using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// Blends the colour of the Image on the same GameObject.
	/// </summary>
	public class ImageColorTweenComponent : TweenComponent<Color>
	{
		public override Color Property
		{
			get { return GetComponent<Image>().color; }
			set { GetComponent<Image>().color = value; }
		}

		public override Func<Color, Color, float, Color> InterpolationFunction => Color.Lerp;
	}
}
