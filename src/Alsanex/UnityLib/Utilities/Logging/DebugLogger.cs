using System;

namespace Alsanex.UnityLib.Utilities.Logging
{
    /// <summary>
    /// Routes log texts to callbacks set by the application; a callback left unset drops its texts.
    /// </summary>
    public static class DebugLogger
    {
        public static bool LogTexts;
        public static bool ThrowErrors;
        public static bool ThrowWarnings;

        public static Action<string> LogCallback;
        public static Action<string> LogWarningCallback;
        public static Action<string> LogErrorCallback;

        /// <summary>
        /// Written only while LogTexts is on; the format is applied only when arguments are given.
        /// </summary>
        public static void Log(string aFormat, params object[] aArgs)
        {
            if (!LogTexts)
                return;
            LogCallback?.Invoke(aArgs.Length > 0 ? string.Format(aFormat, aArgs) : aFormat);
        }

        public static void LogWarning(string aMessage)
        {
            if (ThrowWarnings)
                throw new Exception(aMessage);
            LogWarningCallback?.Invoke(aMessage);
        }
    }
}
