// Stand-in for the Unity engine (UnityEngine.GameObject): components (the first a RectTransform), activation
// with Awake / OnEnable / OnDisable down the hierarchy, AddComponent with [RequireComponent] and the empty
// serialized lists, arrays, [Serializable] objects and UnityEvents that Unity creates, and lookups by name or type.
// A prefab asset (EnginePlayer.CreatePrefab, Resources) is outside the scene: never active in the hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _All = new List<GameObject>();
        [ThreadStatic] internal static GameObject _Constructing;

        internal readonly List<Component> _Components = new List<Component>();
        internal bool _IsAsset;
        bool _ActiveSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _All.Add(this);
            // Every new object gets a RectTransform as its first component in this stub; Unity
            // gives a new GameObject a plain Transform, and a RectTransform only when one is
            // added.
            Construct(typeof(RectTransform));
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var theType in components) AddComponent(theType);
        }
        internal GameObject(GameObject aOriginal)
        {
            name = aOriginal.name;
            hideFlags = aOriginal.hideFlags;
            tag = aOriginal.tag;
            layer = aOriginal.layer;
            _ActiveSelf = aOriginal._ActiveSelf;
            _All.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return (Transform)_Components[0]; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return _ActiveSelf; } }
        public bool activeInHierarchy
        {
            get {
                if (!_ActiveSelf || _IsAsset || _Destroyed) return false;
                var theParent = _Components.Count > 0 ? transform._Parent : null;
                return theParent == null || theParent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value) return;
            bool theBefore = activeInHierarchy;
            _ActiveSelf = value;
            if (theBefore != activeInHierarchy) {
                if (value) Activate(); else Deactivate();
            }
        }

        internal void Activate()
        {
            foreach (var theComponent in _Components.ToArray()) {
                if (!activeInHierarchy) return;
                if (theComponent is MonoBehaviour theBehaviour && !theBehaviour._Destroyed) theBehaviour.Wake();
            }
            foreach (var theChild in transform._Children.ToArray())
                if (activeInHierarchy && theChild.gameObject._ActiveSelf) theChild.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var theComponent in _Components.ToArray())
                if (theComponent is MonoBehaviour theBehaviour) theBehaviour.Sleep();
            foreach (var theChild in transform._Children.ToArray())
                if (theChild.gameObject._ActiveSelf) theChild.gameObject.Deactivate();
        }

        public static GameObject Find(string name)
        {
            // Only whole names are compared here; Unity's GameObject.Find also reads a name
            // containing '/' as a path down the hierarchy.
            return _All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
            foreach (RequireComponent theRequire in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var theType in new[] { theRequire.m_Type0, theRequire.m_Type1, theRequire.m_Type2 })
                    if (theType != null && GetComponent(theType) == null) AddComponent(theType);
            var theComponent = Construct(componentType);
            if (theComponent == null) return null;
            FillSerialized(theComponent, 0);
            if (activeInHierarchy && theComponent is MonoBehaviour theBehaviour) theBehaviour.Wake();
            return theComponent;
        }

        internal Component Construct(Type aType)
        {
            var thePrevious = _Constructing;
            _Constructing = this;
            Component theComponent;
            try {
                theComponent = (Component)Activator.CreateInstance(aType, true);
            } catch (Exception e) {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                Debug.LogError("Can't add component '" + aType.Name + "' to " + name + ".");
                return null;
            } finally {
                _Constructing = thePrevious;
            }
            theComponent._GameObject = this;
            _Components.Add(theComponent);
            if (theComponent is MonoBehaviour theBehaviour) EnginePlayer._Behaviours.Add(theBehaviour);
            return theComponent;
        }

        // Unity creates serialized lists, arrays, [Serializable] objects and UnityEvents, never leaving them null.
        static void FillSerialized(object aTarget, int aDepth)
        {
            for (var theType = aTarget.GetType(); theType != null && theType != typeof(Component) && theType != typeof(object); theType = theType.BaseType) {
                foreach (var theField in theType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!IsSerialized(theField) || theField.GetValue(aTarget) != null) continue;
                    var theFieldType = theField.FieldType;
                    object theValue = null;
                    if (theFieldType.IsArray && theFieldType.GetArrayRank() == 1) theValue = Array.CreateInstance(theFieldType.GetElementType(), 0);
                    else if (theFieldType.IsGenericType && theFieldType.GetGenericTypeDefinition() == typeof(List<>)) theValue = Activator.CreateInstance(theFieldType);
                    else if (IsUnityEvent(theFieldType)) theValue = Activator.CreateInstance(theFieldType);
                    else if (IsSerializableClass(theFieldType) && aDepth < 7) {
                        // Nested [Serializable] objects are filled here only while the depth is
                        // below 7; Unity's serializer goes down to a depth of 10.
                        theValue = theFieldType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(theFieldType, true) : RuntimeHelpers.GetUninitializedObject(theFieldType);
                        FillSerialized(theValue, aDepth + 1);
                    }
                    if (theValue != null) theField.SetValue(aTarget, theValue);
                }
            }
        }

        internal void RemoveComponent(Component aComponent)
        {
            if (aComponent is Transform) {
                Debug.LogError("Can't destroy Transform component of '" + name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (aComponent is MonoBehaviour theBehaviour) {
                theBehaviour.Sleep();
                if (theBehaviour._Awoken) EnginePlayer.Send(theBehaviour, "OnDestroy");
                EnginePlayer._Behaviours.Remove(theBehaviour);
            }
            _Components.Remove(aComponent);
            aComponent._Destroyed = true;
        }

        internal void DestroyTree()
        {
            if (_Destroyed) return;
            if (activeInHierarchy) Deactivate();
            foreach (var theChild in transform._Children.ToArray()) theChild.gameObject.DestroyTree();
            transform._Parent?._Children.Remove(transform);
            foreach (var theComponent in _Components.ToArray().Reverse()) {
                if (theComponent is MonoBehaviour theBehaviour) {
                    if (theBehaviour._Awoken) EnginePlayer.Send(theBehaviour, "OnDestroy");
                    EnginePlayer._Behaviours.Remove(theBehaviour);
                }
                theComponent._Destroyed = true;
            }
            _All.Remove(this);
            _Destroyed = true;
        }

        public Component GetComponent(Type type) { return _Components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>()
        {
            foreach (var theComponent in _Components) if (theComponent is T theFound) return theFound;
            return default(T);
        }
        public T[] GetComponents<T>() { return _Components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var theFound = new List<T>();
            Collect(theFound, includeInactive, true);
            return theFound.FirstOrDefault();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var theFound = new List<T>();
            Collect(theFound, includeInactive, false);
            return theFound.ToArray();
        }
        bool Collect<T>(List<T> aFound, bool aIncludeInactive, bool aFirstOnly)
        {
            if (!aIncludeInactive && !activeInHierarchy) return false;
            foreach (var theComponent in _Components) {
                if (!(theComponent is T theMatch)) continue;
                aFound.Add(theMatch);
                if (aFirstOnly) return true;
            }
            foreach (var theChild in transform._Children)
                if (theChild.gameObject.Collect(aFound, aIncludeInactive, aFirstOnly) && aFirstOnly) return true;
            return false;
        }
        public T GetComponentInParent<T>()
        {
            for (var theTransform = transform; theTransform != null; theTransform = theTransform._Parent) {
                var theGameObject = theTransform.gameObject;
                if (!theGameObject.activeInHierarchy) continue;
                var theFound = theGameObject.GetComponent<T>();
                if (theFound != null) return theFound;
            }
            return default(T);
        }
    }
}
