/*
 * Sets up the PureMVC core of the review tool. There is one facade per key, kept in the base class
 * map, and its controller maps the Startup notification to StartupCommand. Startup then hands the
 * scene behaviour to that command.
 */
using Lorneren.ReviewTool.Controller.Commands;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace Lorneren.ReviewTool
{
    public class ApplicationFacade : Facade
	{
        public const string STARTUP = "Startup";
        public string instanceKey;
		
        public ApplicationBehaviour AppBehavior
		{
			get
			{
				return _AppBehaviour;
			}
		}

        protected ApplicationBehaviour _AppBehaviour;

        public ApplicationFacade (string aKey) : base(aKey) 
        { 
            instanceKey = aKey; 
        }
        
        public static IFacade GetInstance ()
        {
            return GetInstance ("ReviewTool");
        }
        
        public static new IFacade GetInstance (string key)
        {
            if (!m_instanceMap.ContainsKey (key))
            {
                // The new facade is not kept here because the PureMVC base constructor registers
                // it in m_instanceMap, which the next line reads.
                new ApplicationFacade (key);
            }

            return m_instanceMap [key];
        }

        public void Startup (ApplicationBehaviour aApplication)
        {
			// This is stored before the notification, because commands run within SendNotification
			// and may read AppBehavior.
			_AppBehaviour = aApplication;

			SendNotification(STARTUP, aApplication);
		}

        protected override void InitializeController ()
        {
            base.InitializeController ();

            RegisterCommand (STARTUP, typeof (StartupCommand));
        }
    }
}
