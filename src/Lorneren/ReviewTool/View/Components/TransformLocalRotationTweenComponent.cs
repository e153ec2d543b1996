using System;
using UnityEngine;

namespace Lorneren.ReviewTool.View.Components
{
	/// <summary>
	/// Turns the transform by its local rotation.
	/// </summary>
	public class TransformLocalRotationTweenComponent : TweenComponent<Quaternion>
	{
		public override Quaternion Property
		{
			get { return transform.localRotation; }
			set { transform.localRotation = value; }
		}

		public override Func<Quaternion, Quaternion, float, Quaternion> InterpolationFunction => Quaternion.Lerp;
	}
}
