using UnityEngine;

namespace Lorneren.ReviewTool
{
    /// <summary>
    /// Entry point for the review tool. It keeps a static reference to itself and creates the
    /// facade once.
    /// </summary>
    public class ApplicationBehaviour : Core.CoreBehaviour
    {
        public new static ApplicationBehaviour Instance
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
            // Set in the constructor, so Instance points to the most recently constructed object.
            _Instance = this;
        }

        private void Awake()
        {
            InitializeLogger();
        }

        private void Start()
        {
            // A desktop tool with a 1920-wide landscape UI.
            Application.targetFrameRate = 60;

            Screen.orientation = ScreenOrientation.LandscapeLeft;

            // The guard stops a second Startup on the same behaviour.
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
                Facade.Dispose();

                Facade = null;
            }
        }

        private static ApplicationBehaviour _Instance;
    }
}
