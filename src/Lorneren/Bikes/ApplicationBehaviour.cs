/*
 * Runs the app's startup and per-frame work. Start caps the frame rate, locks portrait
 * orientation, then creates and starts the shared ApplicationFacade, passing itself as the
 * notification body; OnDestroy disposes that facade. Each Update raises the hard back delegate on
 * Escape and keeps a rolling frames-per-second figure. LateUpdate tells the facade when the screen
 * size has changed. The constructor publishes the newest instance through Instance.
 */
using UnityEngine;
using Lorneren.Core;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Lorneren.Bikes.Model.Proxies;
using System;
using Lorneren.Bikes.Controller.Commands;

namespace Lorneren.Bikes
{
    public delegate void HandleFrame(string aInfo);
    public delegate void BackButtonPressed();

    public class ApplicationBehaviour : CoreBehaviour
    {
        private HandleFrame OnFrameComplete;

        public BackButtonPressed OnBackButtonPressed;
        public BackButtonPressed OnHardBackButtonPressed;

        /// <summary>
        /// lastInterval marks the start of the current sampling window and frames counts the frames
        /// in it; updateInterval is the window length in seconds.
        /// </summary>
        private double lastInterval;
        private int frames = 0;
        public float updateInterval = 0.5f;
        private float fps;
        private int CurrentScreenWidth;
        private int CurrentScreenHeight;

        private static ApplicationBehaviour _Instance;

        public static ApplicationBehaviour Instance
        {
            get { return _Instance; }
        }

        public ApplicationBehaviour()
		{
            // Instance always refers to the most recently constructed object, so a second
            // construction replaces the first.
            _Instance = this;
		}

        public float GetFPS()
        {
            return fps;
        }

        public ApplicationFacade Facade { get; private set; }

        void Awake()
        {
            InitializeLogger();
        }

		// Use this for initialization
		void Start()
        {
            lastInterval = Time.realtimeSinceStartup;
            frames = 0;

            Application.targetFrameRate = 60;

            Screen.orientation = ScreenOrientation.Portrait;

            // The facade is created once per component; GetInstance returns the one stored under
            // the default key, creating it on first use.
            if (Facade == null)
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

        public void OnApplicationPause(bool aPauseStatus)
        {
            Debug.Log("OnApplicationPause: " + aPauseStatus);
			// Runs on both pause and resume, so the shared load timer restarts on each change.
			DataLoadedCommand.StartLoadTime = DateTime.Now;
		}

		// Update is called once per frame
		void Update()
        {
            // Escape also reports the Android hardware back key; only OnHardBackButtonPressed is
            // raised here.
            if (Input.GetKeyDown(KeyCode.Escape) && OnHardBackButtonPressed != null)
            {
                OnHardBackButtonPressed();
            }

            frames++;
            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > lastInterval + updateInterval)
            {
                // Example: 31 frames over 0.52 s gives fps ≈ 59.6, after which the counter and
                // window restart from timeNow.
                fps = (float)(frames / (timeNow - lastInterval));
                frames = 0;
                lastInterval = timeNow;
            }
        }

        void LateUpdate()
        {
            // check to see if the screen has changed since the last frame
            if (Facade != null && CurrentScreenWidth != Screen.width ||
               CurrentScreenHeight != Screen.height)
            {
                // Both fields start at 0, so the first LateUpdate after Start sends one resize
                // update to the facade.
                CurrentScreenWidth = Screen.width;
                CurrentScreenHeight = Screen.height;

                 Facade.UpdateResizeChange();
            }
        }
    }
}
