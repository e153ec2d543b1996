/*
 * Lets a TweenComponent resize a UI element: Property reads and writes its sizeDelta, and
 * Vector2.Lerp blends two sizes.
 */
using System;
using UnityEngine;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// Resizes the RectTransform by its size delta.
	/// </summary>
	public class RectTransformSizeDeltaTweenComponent : TweenComponent<Vector2>
	{
		public override Vector2 Property
		{
			get { return ((RectTransform)transform).sizeDelta; }
			set { ((RectTransform)transform).sizeDelta = value; }
		}

		public override Func<Vector2, Vector2, float, Vector2> InterpolationFunction => Vector2.Lerp;
	}
}
