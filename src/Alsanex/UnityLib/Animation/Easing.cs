using System;

namespace Alsanex.UnityLib.Animation
{
    /// <summary>
    /// Easing curves over t in [0,1], each returning 0 at t=0 and 1 at t=1.
    /// </summary>
    public static class Easing
    {
        public static float quadIn(float t)
        {
            return t * t;
        }

        public static float quadOut(float t)
        {
            return t * (2f - t);
        }

        public static float cubicOut(float t)
        {
            t -= 1f;
            return t * t * t + 1f;
        }

        public static float quartIn(float t)
        {
            return t * t * t * t;
        }

        public static float quintOut(float t)
        {
            t -= 1f;
            return t * t * t * t * t + 1f;
        }

        public static float sineOut(float t)
        {
            return MathF.Sin(t * MathF.PI * 0.5f);
        }

        public static float sineInOut(float t)
        {
            return 0.5f - 0.5f * MathF.Cos(t * MathF.PI);
        }

        /// <summary>
        /// Exponential curves are exact at the ends, where the formula alone leaves a small gap.
        /// </summary>
        public static float expoIn(float t)
        {
            return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
        }

        public static float expoOut(float t)
        {
            return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
        }
    }
}
