namespace Easing
{
	/// <summary>
	/// Easing curves the view tweens use; Linear is the curve of a tween given none.
	/// </summary>
	public enum Functions
	{
		Linear,
		QuadraticEaseOut,
		CubicEaseOut
	}

	public static class Interpolation
	{
		/// <summary>
		/// Maps the progress t in [0,1] onto the curve; every curve gives 0 at t=0 and 1 at t=1.
		/// </summary>
		public static float Ease(Functions aFunction, float t)
		{
			switch (aFunction)
			{
				case Functions.QuadraticEaseOut:
					return -(t * (t - 2f));

				case Functions.CubicEaseOut:
					float f = t - 1f;
					return f * f * f + 1f;

				default:
					return t;
			}
		}
	}
}
