/*
 * Keeps a static handle to itself and sets up the application: the constructor stores the
 * instance, Awake sets up logging, and Start sets frame pacing and screen orientation, then
 * fetches the shared facade and starts it with this behaviour. When the component is destroyed, it
 * sends the destroy notification through the facade, disposes the facade and clears the reference.
 */
using Lorneren.RenderServer.View.Components;
using UnityEngine;

namespace Lorneren.RenderServer
{
    public class ApplicationBehaviour : Core.CoreBehaviour
    {
        public static ApplicationBehaviour Instance
        {
            get
            {
                return _Instance;
            }
        }

        public ApplicationFacade Facade
        {
            get;
            private set;
        }

        public ApplicationBehaviour()
        {
            // Set when the object is constructed, so whichever instance was built last is the one
            // Instance returns.
            _Instance = this;
        }

        private void Awake()
        {
            InitializeLogger();
        }

        private void Start()
        {
            // Unity ignores targetFrameRate while vSync is active, so vSync is turned off first
            // for the 120 fps cap to apply.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 120;

            Screen.orientation = ScreenOrientation.LandscapeLeft;

            // The facade is looked up by a fixed key, so any other behaviour calling GetInstance
            // gets this same facade.
            if(Facade == null)
            {
                Facade = ApplicationFacade.GetInstance() as ApplicationFacade;
                Facade.Startup(this);
            }
        }

        void OnDestroy()
        {
            if (Facade != null)
            {
                // The destroy notification goes out before Dispose, while the facade's observers
                // are still registered and can receive it.
                Facade.DestroyApplication();

                Facade.Dispose();

                Facade = null;
            }
        }

        private static ApplicationBehaviour _Instance;
    }
}
