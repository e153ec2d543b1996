// Stand-in for PureMVC multicore (PureMVC.Patterns): Facade (with the maker's Dispose), Notifier, Proxy, Mediator,
// SimpleCommand, MacroCommand, Notification and Observer, in the form the code calls them.
using System;
using System.Collections.Generic;
using System.Reflection;
using PureMVC.Core;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>One core per key: the constructor adds the facade to m_instanceMap, Dispose takes it out.</summary>
    public class Facade : IFacade
    {
        protected static IDictionary<string, IFacade> m_instanceMap = new Dictionary<string, IFacade>();

        private string _Key;
        private Model _Model;
        private View _View;
        private Controller _Controller;

        public Facade(string key)
        {
            if (m_instanceMap.ContainsKey(key)) throw new InvalidOperationException("A facade for the key '" + key + "' already exists");
            InitializeNotifier(key);
            m_instanceMap[key] = this;
            InitializeFacade();
        }

        public static IFacade GetInstance(string key)
        {
            return m_instanceMap.TryGetValue(key, out IFacade theFacade) ? theFacade : new Facade(key);
        }

        /// <summary>The facade of a core, or null when there is none (never made, or disposed).</summary>
        internal static IFacade Find(string aKey)
        {
            return m_instanceMap.TryGetValue(aKey, out IFacade theFacade) ? theFacade : null;
        }

        protected virtual void InitializeFacade()
        {
            InitializeModel();
            InitializeView();
            InitializeController();
        }

        protected virtual void InitializeModel() { _Model = new Model(_Key); }

        protected virtual void InitializeView() { _View = new View(_Key); }

        protected virtual void InitializeController() { _Controller = new Controller(_Key, _View); }

        public void InitializeNotifier(string key) { _Key = key; }

        public void RegisterCommand(string notificationName, Type commandType) { _Controller.RegisterCommand(notificationName, commandType); }
        public void RemoveCommand(string notificationName) { _Controller.RemoveCommand(notificationName); }
        public bool HasCommand(string notificationName) { return _Controller.HasCommand(notificationName); }

        public void RegisterProxy(IProxy proxy) { _Model.RegisterProxy(proxy); }
        public IProxy RetrieveProxy(string proxyName) { return _Model.RetrieveProxy(proxyName); }
        public IProxy RemoveProxy(string proxyName) { return _Model.RemoveProxy(proxyName); }
        public bool HasProxy(string proxyName) { return _Model.HasProxy(proxyName); }

        public void RegisterMediator(IMediator mediator) { _View.RegisterMediator(mediator); }
        public IMediator RetrieveMediator(string mediatorName) { return _View.RetrieveMediator(mediatorName); }
        public IMediator RemoveMediator(string mediatorName) { return _View.RemoveMediator(mediatorName); }
        public bool HasMediator(string mediatorName) { return _View.HasMediator(mediatorName); }

        public void SendNotification(string notificationName) { NotifyObservers(new Notification(notificationName)); }
        public void SendNotification(string notificationName, object body) { NotifyObservers(new Notification(notificationName, body)); }
        public void SendNotification(string notificationName, object body, string type) { NotifyObservers(new Notification(notificationName, body, type)); }

        public void NotifyObservers(INotification notification) { _View.NotifyObservers(notification); }

        /// <summary>
        /// Removes the core from m_instanceMap and forgets its proxies, mediators and commands (without
        /// OnRemove), so a new facade can start under the same key.
        /// </summary>
        public void Dispose()
        {
            if (Find(_Key) == this) m_instanceMap.Remove(_Key);
            _Model.Clear();
            _View.Clear();
            _Controller.Clear();
        }
    }

    /// <summary>Base of proxies, mediators and commands: reaches the facade of its core by the multiton key.</summary>
    public class Notifier : INotifier
    {
        protected string MultitonKey { get; private set; }

        /// <summary>Null once the core is disposed.</summary>
        protected IFacade Facade
        {
            get
            {
                if (MultitonKey == null) throw new InvalidOperationException("The multiton key of this " + GetType().Name + " is not set yet (it is set on registration)");
                // Find gives null when the key has no facade, so a disposed core stays gone and
                // SendNotification drops the note; in PureMVC multicore this getter goes through
                // Facade.GetInstance, which makes a new facade for a missing key.
                return global::PureMVC.Patterns.Facade.Find(MultitonKey);
            }
        }

        public void InitializeNotifier(string key) { MultitonKey = key; }

        /// <summary>A notification to a core that is gone is dropped.</summary>
        public void SendNotification(string notificationName) { SendNotification(notificationName, null, null); }
        public void SendNotification(string notificationName, object body) { SendNotification(notificationName, body, null); }
        public void SendNotification(string notificationName, object body, string type)
        {
            IFacade theFacade = Facade;
            if (theFacade != null) theFacade.SendNotification(notificationName, body, type);
        }
    }

    public class Proxy : Notifier, IProxy
    {
        public const string NAME = "Proxy";

        public Proxy(string proxyName) : this(proxyName, null) { }

        public Proxy(string proxyName, object data)
        {
            ProxyName = proxyName ?? NAME;
            Data = data;
        }

        public string ProxyName { get; }
        public object Data { get; set; }

        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }

    public class Mediator : Notifier, IMediator
    {
        public const string NAME = "Mediator";

        public Mediator(string mediatorName) : this(mediatorName, null) { }

        public Mediator(string mediatorName, object viewComponent)
        {
            MediatorName = mediatorName ?? NAME;
            ViewComponent = viewComponent;
        }

        public string MediatorName { get; }
        public object ViewComponent { get; set; }

        public virtual IEnumerable<string> ListNotificationInterests { get { return new List<string>(); } }

        public virtual void HandleNotification(INotification notification) { }
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }

    public class SimpleCommand : Notifier, ICommand
    {
        public virtual void Execute(INotification notification) { }
    }

    /// <summary>Runs its sub-commands in the order added, each a new instance in the same core, with the same note.</summary>
    public class MacroCommand : Notifier, ICommand
    {
        private readonly List<Type> _SubCommands = new List<Type>();

        public MacroCommand() { InitializeMacroCommand(); }

        protected virtual void InitializeMacroCommand() { }

        protected void AddSubCommand(Type commandType) { _SubCommands.Add(commandType); }

        public virtual void Execute(INotification notification)
        {
            foreach (Type theType in _SubCommands)
            {
                ICommand theCommand = (ICommand)Activator.CreateInstance(theType);
                theCommand.InitializeNotifier(MultitonKey);
                theCommand.Execute(notification);
            }
        }
    }

    public class Notification : INotification
    {
        public Notification(string name, object body = null, string type = null)
        {
            Name = name;
            Body = body;
            Type = type;
        }

        public string Name { get; }
        public object Body { get; set; }
        public string Type { get; set; }
    }

    /// <summary>Calls the public method named NotifyMethod, taking an INotification, on NotifyContext.</summary>
    public class Observer : IObserver
    {
        public Observer(string notifyMethod, object notifyContext)
        {
            NotifyMethod = notifyMethod;
            NotifyContext = notifyContext;
        }

        public string NotifyMethod { get; }
        public object NotifyContext { get; }

        public virtual void NotifyObserver(INotification notification)
        {
            MethodInfo theMethod = NotifyContext.GetType().GetMethod(NotifyMethod, BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(INotification) }, null);
            if (theMethod == null) throw new MissingMethodException(NotifyContext.GetType().Name, NotifyMethod);
            ((Action<INotification>)theMethod.CreateDelegate(typeof(Action<INotification>), NotifyContext))(notification);
        }

        public bool CompareNotifyContext(object obj) { return NotifyContext == obj; }
    }
}
