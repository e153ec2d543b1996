/*
 * Wraps the PureMVC facade so that one facade exists per key, created on first request. It maps
 * the STARTUP notification to StartupCommand, so Startup hands the behaviour to that command.
 * Screen size changes are passed on to the ApplicationProxy.
 */
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Lorneren.Bikes.Controller.Commands;
using Lorneren.Bikes.Model.Proxies;

namespace Lorneren.Bikes
{
    public class ApplicationFacade : Facade
    {
        public static string APP_VERSION = "v1.0.0";

        public const string STARTUP = "Startup";

        public string instanceKey;

        public ApplicationFacade(string aKey) : base(aKey)
        {
            instanceKey = aKey;
        }

        public static IFacade GetInstance()
        {
            return GetInstance("AfricaTwin");
        }

        public static IFacade GetInstance(string key)
        {
            // The new object is not kept here; the lookup below relies on the PureMVC base
            // constructor storing it in m_instanceMap under the key.
            if (!m_instanceMap.ContainsKey(key))
            {
                new ApplicationFacade(key);
            }
            return m_instanceMap[key];
        }

        public void Startup(ApplicationBehaviour aApplication)
        {
            SendNotification(STARTUP, aApplication);
        }

        public void UpdateResizeChange()
        {
            ApplicationProxy aProxy = RetrieveProxy("ApplicationProxy") as ApplicationProxy;
            // Re-sets the proxy's current orientation, which is how a size change reaches the
            // model; it throws if no proxy named ApplicationProxy is registered.
            aProxy.SetScreenOrientation(aProxy.GetScreenOrientation(), false);
        }

        protected override void InitializeController()
        {
            base.InitializeController();

            // Registered after the base setup, so the STARTUP notification sent by Startup runs
            // StartupCommand.
            RegisterCommand(STARTUP, typeof(StartupCommand));
        }
    }
}
