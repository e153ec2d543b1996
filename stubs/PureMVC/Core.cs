// Stand-in for PureMVC multicore (PureMVC.Core): the model, view and controller that one facade (one core) owns.
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace PureMVC.Core
{
    /// <summary>Proxies of one core, by name.</summary>
    public class Model
    {
        private readonly string _Key;
        private readonly Dictionary<string, IProxy> _Proxies = new Dictionary<string, IProxy>();

        public Model(string aKey) { _Key = aKey; }

        public void RegisterProxy(IProxy aProxy)
        {
            aProxy.InitializeNotifier(_Key);
            _Proxies[aProxy.ProxyName] = aProxy;
            aProxy.OnRegister();
        }

        public IProxy RetrieveProxy(string aName)
        {
            return _Proxies.TryGetValue(aName, out IProxy theProxy) ? theProxy : null;
        }

        public bool HasProxy(string aName) { return _Proxies.ContainsKey(aName); }

        public IProxy RemoveProxy(string aName)
        {
            if (!_Proxies.Remove(aName, out IProxy theProxy)) return null;
            theProxy.OnRemove();
            return theProxy;
        }

        public void Clear() { _Proxies.Clear(); }
    }

    /// <summary>Mediators of one core and the observers of each notification name.</summary>
    public class View
    {
        private readonly string _Key;
        private readonly Dictionary<string, IMediator> _Mediators = new Dictionary<string, IMediator>();
        private readonly Dictionary<string, List<IObserver>> _Observers = new Dictionary<string, List<IObserver>>();

        public View(string aKey) { _Key = aKey; }

        public void RegisterObserver(string aName, IObserver aObserver)
        {
            if (!_Observers.TryGetValue(aName, out List<IObserver> theList)) _Observers[aName] = theList = new List<IObserver>();
            theList.Add(aObserver);
        }

        public void RemoveObserver(string aName, object aContext)
        {
            if (!_Observers.TryGetValue(aName, out List<IObserver> theList)) return;
            theList.RemoveAll(o => o.CompareNotifyContext(aContext));
            if (theList.Count == 0) _Observers.Remove(aName);
        }

        /// <summary>Observers added or removed while notifying take effect from the next notification.</summary>
        public void NotifyObservers(INotification aNote)
        {
            if (!_Observers.TryGetValue(aNote.Name, out List<IObserver> theList)) return;
            foreach (IObserver theObserver in theList.ToArray()) theObserver.NotifyObserver(aNote);
        }

        /// <summary>A second mediator with a registered name is ignored.</summary>
        public void RegisterMediator(IMediator aMediator)
        {
            if (_Mediators.ContainsKey(aMediator.MediatorName)) return;
            aMediator.InitializeNotifier(_Key);
            _Mediators[aMediator.MediatorName] = aMediator;
            Observer theObserver = new Observer("HandleNotification", aMediator);
            foreach (string theInterest in aMediator.ListNotificationInterests) RegisterObserver(theInterest, theObserver);
            aMediator.OnRegister();
        }

        public IMediator RetrieveMediator(string aName)
        {
            return _Mediators.TryGetValue(aName, out IMediator theMediator) ? theMediator : null;
        }

        public bool HasMediator(string aName) { return _Mediators.ContainsKey(aName); }

        public IMediator RemoveMediator(string aName)
        {
            if (!_Mediators.Remove(aName, out IMediator theMediator)) return null;
            foreach (string theInterest in theMediator.ListNotificationInterests) RemoveObserver(theInterest, theMediator);
            theMediator.OnRemove();
            return theMediator;
        }

        public void Clear()
        {
            _Mediators.Clear();
            _Observers.Clear();
        }
    }

    /// <summary>Command types of one core; each notification runs a new instance of its command.</summary>
    public class Controller
    {
        private readonly string _Key;
        private readonly View _View;
        private readonly Dictionary<string, Type> _Commands = new Dictionary<string, Type>();

        public Controller(string aKey, View aView)
        {
            _Key = aKey;
            _View = aView;
        }

        public void ExecuteCommand(INotification aNote)
        {
            if (!_Commands.TryGetValue(aNote.Name, out Type theType)) return;
            ICommand theCommand = (ICommand)Activator.CreateInstance(theType);
            theCommand.InitializeNotifier(_Key);
            theCommand.Execute(aNote);
        }

        public void RegisterCommand(string aName, Type aType)
        {
            if (!_Commands.ContainsKey(aName)) _View.RegisterObserver(aName, new Observer("ExecuteCommand", this));
            _Commands[aName] = aType;
        }

        public bool HasCommand(string aName) { return _Commands.ContainsKey(aName); }

        public void RemoveCommand(string aName)
        {
            if (_Commands.Remove(aName)) _View.RemoveObserver(aName, this);
        }

        public void Clear() { _Commands.Clear(); }
    }
}
