// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour, Collider): components reach their
// GameObject; a MonoBehaviour gets Awake / OnEnable / OnDisable / OnDestroy as its object is activated,
// enabled or destroyed, and runs coroutines on the player loop (EnginePlayer).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _GameObject;

        public Component() { _GameObject = GameObject._Constructing; }

        public GameObject gameObject { get { return _GameObject; } }
        public Transform transform { get { return _GameObject?.transform; } }
        public override string name { get { return _GameObject?.name; } set { _GameObject.name = value; } }
        public string tag { get { return _GameObject.tag; } set { _GameObject.tag = value; } }

        public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _Enabled = true;

        public bool enabled
        {
            get { return _Enabled; }
            set {
                if (_Enabled == value) return;
                _Enabled = value;
                if (this is MonoBehaviour theBehaviour && _GameObject != null && _GameObject.activeInHierarchy) {
                    if (value) theBehaviour.Wake(); else theBehaviour.Disable();
                }
            }
        }
        public bool isActiveAndEnabled { get { return _Enabled && _GameObject != null && _GameObject.activeInHierarchy; } }
    }

    // No physics: a collider is only switched on and off.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _Awoken;
        [NonSerialized] internal bool _EnableSent;
        [NonSerialized] internal bool _Started;

        internal void Wake()
        {
            if (!_Awoken) {
                _Awoken = true;
                EnginePlayer.Send(this, "Awake");
            }
            if (enabled && !_EnableSent && !_Destroyed && _GameObject.activeInHierarchy) {
                _EnableSent = true;
                EnginePlayer.Send(this, "OnEnable");
            }
        }
        internal void Disable()
        {
            if (!_EnableSent) return;
            _EnableSent = false;
            EnginePlayer.Send(this, "OnDisable");
        }
        // Deactivating or destroying the object also ends its coroutines.
        internal void Sleep()
        {
            EnginePlayer.StopCoroutines(this, c => true);
            Disable();
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return EnginePlayer.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartByName(methodName, false, null); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartByName(methodName, true, value); }
        // As in Unity, the method must take exactly the arguments given.
        Coroutine StartByName(string aMethodName, bool aHasValue, object aValue)
        {
            int theCount = aHasValue ? 1 : 0;
            var theMethod = EnginePlayer.FindMethod(GetType(), aMethodName, theCount);
            if (theMethod == null || !typeof(IEnumerator).IsAssignableFrom(theMethod.ReturnType)) {
                var theOther = EnginePlayer.FindMethod(GetType(), aMethodName, -1);
                Debug.LogError(theOther == null ? "Coroutine '" + aMethodName + "' couldn't be started!"
                    : "Failed to call function " + aMethodName + " of class " + GetType().Name + ". Calling function " + aMethodName + " with " + theCount +
                      " parameter but the function requires " + theOther.GetParameters().Length + ".");
                return null;
            }
            return EnginePlayer.StartCoroutine(this, (IEnumerator)theMethod.Invoke(this, aHasValue ? new[] { aValue } : new object[0]), aMethodName);
        }

        public void StopCoroutine(IEnumerator routine) { EnginePlayer.StopCoroutines(this, c => c._Routine == routine); }
        public void StopCoroutine(Coroutine routine) { EnginePlayer.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { EnginePlayer.StopCoroutines(this, c => c._MethodName == methodName); }
        public void StopAllCoroutines() { EnginePlayer.StopCoroutines(this, c => true); }
    }
}
