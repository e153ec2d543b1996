using System;
using System.Reflection;

namespace Alsanex.UnityLib.Animation
{
    public static class EaseUtils
    {
        /// <summary>
        /// Finds the Easing curve with the given method name; unknown names give linear.
        /// </summary>
        public static Func<float, float> GetEaseByString(string aName)
        {
            MethodInfo theMethod = string.IsNullOrEmpty(aName) ? null : typeof(Easing).GetMethod(aName, BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(float) }, null);
            if (theMethod == null)
                return t => t;
            return (Func<float, float>)Delegate.CreateDelegate(typeof(Func<float, float>), theMethod);
        }
    }
}
