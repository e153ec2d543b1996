/*
 * Routes a message to Unity's console at the level chosen by an ErrorLogTypes value. DEBUG and
 * INFO both go to Debug.Log, WARNING goes to Debug.LogWarning and ERROR goes to Debug.LogError. It
 * keeps no state and is registered under the fixed name ErrorLogProxy.
 */
using PureMVC.Patterns;
using System;
using UnityEngine;

namespace Lorneren.RenderServer.Model.Proxies
{
    public class ErrorLogProxy : Proxy
    {
        #region Constants

        public new const String NAME = "ErrorLogProxy";
        
        #endregion

       #region Constructor

        public ErrorLogProxy() 
            : base(NAME)
        {
        }

        #endregion

        #region Public methods

        public override void OnRegister()
        {
            base.OnRegister();
         }

        public void LogError(String aMessage, ErrorLogTypes aType)
        {
            switch (aType) {
                
                case (ErrorLogTypes.DEBUG):
                case (ErrorLogTypes.INFO):
                    Debug.Log(aMessage);
                    break;
                
                case (ErrorLogTypes.WARNING):
                    Debug.LogWarning(aMessage);
                    break;
                
                case (ErrorLogTypes.ERROR):
                    Debug.LogError(aMessage);
                    break;

                // Any other enum value falls back to a plain Debug.Log, so the message is still
                // written.
                default:
                    Debug.Log(aMessage);
                    break;
            }
        }

        #endregion
    }
}
