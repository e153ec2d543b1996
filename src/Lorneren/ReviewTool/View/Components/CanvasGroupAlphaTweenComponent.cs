using System;
using UnityEngine;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// Fades the CanvasGroup on the same GameObject.
	/// </summary>
	public class CanvasGroupAlphaTweenComponent : TweenComponent<float>
	{
		public override float Property
		{
			get { return GetComponent<CanvasGroup>().alpha; }
			set { GetComponent<CanvasGroup>().alpha = value; }
		}

		public override Func<float, float, float, float> InterpolationFunction => Mathf.Lerp;
	}
}
