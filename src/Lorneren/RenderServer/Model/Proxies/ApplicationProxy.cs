/*
 * Holds the ApplicationBehaviour passed at construction as the proxy's data, and tracks the
 * application state. Setting State to a new value logs it and then broadcasts
 * RenderServer.ApplicationStateChanged with that state. Setting the same value again sends
 * nothing. StartCoroutine hands coroutines to the wrapped behaviour, so proxy-side code can run
 * them.
 */
using Lorneren.RenderServer.Model.Enums;
using PureMVC.Patterns;
using System;
using System.Collections;
using UnityEngine;

namespace Lorneren.RenderServer.Model.Proxies
{
    public class ApplicationProxy : Proxy
    {

        #region Constants

        public new const String NAME = "ApplicationProxy";

        #endregion 

        #region Private + protected vars

        private ApplicationState _State;

        #endregion

        #region Properties

        public ApplicationBehaviour ApplicationBehaviour
        {
            // Returns null when the proxy's data is not an ApplicationBehaviour.
            get {return Data as ApplicationBehaviour; }
        }

        public ApplicationState State
        {
            get { return _State; }
            set {
                // Notifications go out only on an actual change, so listeners never see a repeated
                // state.
                if (_State != value) {
                    _State = value;
                    SendNotification("RenderServer.LogInfo", "ApplicationProxy::ApplicationState -> " + _State.ToString());
                    SendNotification("RenderServer.ApplicationStateChanged", _State);
                }
            }
        }

        #endregion

        #region Constructor

        public ApplicationProxy(ApplicationBehaviour aApplicationBehaviour)
            : base(NAME, aApplicationBehaviour)
        {

        }

        #endregion

        #region Public methods

        public void StartCoroutine(IEnumerator aEnumerator)
        {
            ApplicationBehaviour.StartCoroutine(aEnumerator);
        }

        #endregion
    }
}
