// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics): the dependency check passes at once; every
// screen and event sent to Analytics is logged with Debug.Log and kept in FirebaseAnalytics.Logged for tests.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public sealed class AppOptions
    {
        public string ProjectId { get; internal set; }
    }

    public sealed class FirebaseApp
    {
        private static FirebaseApp _DefaultInstance;

        public string Name { get; private set; }
        public AppOptions Options { get; private set; }

        public static FirebaseApp DefaultInstance
        {
            get { return _DefaultInstance ?? (_DefaultInstance = new FirebaseApp { Name = "[DEFAULT]", Options = new AppOptions { ProjectId = "stand-in" } }); }
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>One line per call, e.g. "screen Home (MainView)" or "event Configurator AR=Africa Twin".</summary>
        public static readonly List<string> Logged = new List<string>();

        public static bool CollectionEnabled { get; private set; }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            CollectionEnabled = enabled;
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Log("screen " + screenName + " (" + screenClass + ")");
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Log("event " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            Log("event " + name + " " + parameterName + "=" + parameterValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        // AnalyticsProxy's dependency check continues on a pool thread, so calls may come from there.
        private static void Log(string aLine)
        {
            lock (Logged) Logged.Add(aLine);
            UnityEngine.Debug.Log("[Firebase Analytics] " + aLine);
        }
    }
}
