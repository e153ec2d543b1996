/*
 * Lets a TweenComponent move a UI element: Property reads and writes its anchored position, and
 * Vector2.Lerp blends two positions.
 */
using System;
using UnityEngine;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// Moves the RectTransform by its anchored position.
	/// </summary>
	public class RectTransformAnchoredPositionTweenComponent : TweenComponent<Vector2>
	{
		public override Vector2 Property
		{
			get { return ((RectTransform)transform).anchoredPosition; }
			set { ((RectTransform)transform).anchoredPosition = value; }
		}

		public override Func<Vector2, Vector2, float, Vector2> InterpolationFunction => Vector2.Lerp;
	}
}
