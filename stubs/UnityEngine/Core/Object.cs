// Stand-in for the Unity engine (UnityEngine.Object, HideFlags): destroyed objects compare equal to null;
// Destroy waits for the end of the frame; Instantiate copies a GameObject with its children and components,
// as Unity's serialization would (public and [SerializeField] fields of project scripts, every field of the
// stand-in's own components; references into the copied hierarchy point at the copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        [NonSerialized] internal bool _Destroyed;
        [NonSerialized] internal bool _DestroyPending;
        string _Name = "";

        public virtual string name { get { return _Name; } set { _Name = value; } }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object aObject) { return ReferenceEquals(aObject, null) || aObject._Destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool theXNull = IsNull(x), theYNull = IsNull(y);
            return theXNull || theYNull ? theXNull && theYNull : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj._DestroyPending) return;
            obj._DestroyPending = true;
            EnginePlayer._PendingDestroys.Add(obj);
        }
        /// <summary>
        /// Both overloads destroy whatever is passed and ignore allowDestroyingAssets; Unity
        /// refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj) { DestroyNow(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyNow(obj); }
        /// <summary>
        /// The body is empty in this stub; Unity moves the root object into a scene that stays
        /// loaded when other scenes load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal static void DestroyNow(Object aObject)
        {
            if (IsNull(aObject)) return;
            if (aObject is GameObject theGameObject) theGameObject.DestroyTree();
            else if (aObject is Component theComponent) theComponent.gameObject?.RemoveComponent(theComponent);
            else aObject._Destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindAll(typeof(T)).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var theFound = FindAll(type).ToList();
            var theArray = Array.CreateInstance(type, theFound.Count);
            for (int i = 0; i < theFound.Count; i++) theArray.SetValue(theFound[i], i);
            return (Object[])theArray;
        }
        static IEnumerable<Object> FindAll(Type aType)
        {
            foreach (var theGameObject in GameObject._All.ToArray()) {
                if (!theGameObject || !theGameObject.activeInHierarchy) continue;
                if (aType.IsInstanceOfType(theGameObject)) yield return theGameObject;
                foreach (var theComponent in theGameObject._Components.ToArray())
                    if (aType.IsInstanceOfType(theComponent) && theComponent) yield return theComponent;
            }
        }

        public static Object Instantiate(Object original) { return Copy(original, null, false, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Copy(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Copy(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Copy(original, parent, worldPositionStays, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Copy(original, null, false, Tuple.Create(position, rotation)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Copy(original, parent, false, Tuple.Create(position, rotation)); }

        static Object Copy(Object aOriginal, Transform aParent, bool aWorldSpace, Tuple<Vector3, Quaternion> aPose)
        {
            if (IsNull(aOriginal)) throw new ArgumentException("The Object you want to instantiate is null.");
            var theRoot = aOriginal is Component theComponent ? theComponent.gameObject : aOriginal as GameObject;
            if (theRoot == null) {
                // An asset with a copy constructor (Material) is copied by it.
                var theType = aOriginal.GetType();
                var theCopyConstructor = theType.GetConstructor(new[] { theType });
                // Without a copy constructor, the clone is a memberwise copy, so its lists, arrays
                // and nested objects are shared with the original; Unity's Instantiate of such an
                // object gives it its own copy of the serialized data.
                var theClone = theCopyConstructor != null ? (Object)theCopyConstructor.Invoke(new object[] { aOriginal }) : (Object)aOriginal.MemberwiseClone();
                theClone._DestroyPending = false;
                theClone.name = aOriginal.name + "(Clone)";
                return theClone;
            }
            var theMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var thePairs = new List<KeyValuePair<Component, Component>>();
            var theCopy = CloneTree(theRoot, theMap, thePairs);
            foreach (var thePair in thePairs) CopyFields(thePair.Key, thePair.Value, theMap);
            theCopy.name = theRoot.name + "(Clone)";
            var theTransform = theCopy.transform;
            if (aParent == null || aWorldSpace) {
                theTransform.position = theRoot.transform.position;
                theTransform.rotation = theRoot.transform.rotation;
            }
            if (aParent != null) theTransform.SetParent(aParent, aWorldSpace);
            if (aPose != null) {
                theTransform.position = aPose.Item1;
                theTransform.rotation = aPose.Item2;
            }
            if (theCopy.activeInHierarchy) theCopy.Activate();
            return (Object)theMap[aOriginal];
        }

        static GameObject CloneTree(GameObject aOriginal, Dictionary<object, object> aMap, List<KeyValuePair<Component, Component>> aPairs)
        {
            var theCopy = new GameObject(aOriginal);
            aMap[aOriginal] = theCopy;
            foreach (var theComponent in aOriginal._Components) {
                var theNew = theCopy.Construct(theComponent.GetType());
                aMap[theComponent] = theNew;
                aPairs.Add(new KeyValuePair<Component, Component>(theComponent, theNew));
            }
            foreach (var theChild in aOriginal.transform._Children) {
                var theChildCopy = CloneTree(theChild.gameObject, aMap, aPairs);
                theChildCopy.transform._Parent = theCopy.transform;
                theCopy.transform._Children.Add(theChildCopy.transform);
            }
            return theCopy;
        }

        // Fields declared by the stand-in's own classes are all copied; a project script copies what Unity serializes.
        static void CopyFields(object aSource, object aTarget, Dictionary<object, object> aMap, int aDepth = 0)
        {
            for (var theType = aSource.GetType(); theType != null && theType != typeof(object); theType = theType.BaseType) {
                bool theStandIn = theType.Assembly == typeof(Object).Assembly;
                foreach (var theField in theType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (theField.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!theStandIn && !(IsSerialized(theField) && IsSerializable(theField.FieldType))) continue;
                    theField.SetValue(aTarget, CopyValue(theField.GetValue(aSource), aMap, aDepth));
                }
            }
        }

        static object CopyValue(object aValue, Dictionary<object, object> aMap, int aDepth)
        {
            if (aValue == null || aValue is string || aValue.GetType().IsValueType) return aValue;
            if (aValue is Object theObject) return aMap.TryGetValue(theObject, out var theMapped) ? theMapped : theObject;
            var theType = aValue.GetType();
            // A UnityEvent comes out as a new, empty event, so its listeners are not carried over;
            // Unity's copy keeps the persistent listeners saved with the object.
            if (IsUnityEvent(theType)) return Activator.CreateInstance(theType);
            if (aValue is Array theArray) {
                var theNew = Array.CreateInstance(theType.GetElementType(), theArray.Length);
                for (int i = 0; i < theArray.Length; i++) theNew.SetValue(CopyValue(theArray.GetValue(i), aMap, aDepth), i);
                return theNew;
            }
            if (theType.IsGenericType && theType.GetGenericTypeDefinition() == typeof(List<>)) {
                var theList = (IList)Activator.CreateInstance(theType);
                foreach (var theItem in (IList)aValue) theList.Add(CopyValue(theItem, aMap, aDepth));
                return theList;
            }
            // As in FillSerialized, nesting stops below depth 7, and a deeper object is shared,
            // not copied; Unity goes down to a depth of 10.
            if (IsSerializableClass(theType) && aDepth < 7) {
                var theClone = _MemberwiseClone.Invoke(aValue, null);
                CopyFields(aValue, theClone, aMap, aDepth + 1);
                return theClone;
            }
            return aValue;
        }
        static readonly MethodInfo _MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static bool IsSerialized(FieldInfo aField)
        {
            return !aField.IsStatic && !aField.IsInitOnly && !aField.IsDefined(typeof(NonSerializedAttribute), false) &&
                   (aField.IsPublic || aField.IsDefined(typeof(SerializeField), true));
        }
        internal static bool IsSerializable(Type aType)
        {
            // Any array or list counts here, including multidimensional arrays and lists or arrays
            // of lists, and so does any value type, including a struct without [Serializable];
            // Unity serializes none of these.
            if (aType.IsArray) return IsSerializable(aType.GetElementType());
            if (aType.IsGenericType && aType.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(aType.GetGenericArguments()[0]);
            return aType.IsValueType || aType == typeof(string) || typeof(Object).IsAssignableFrom(aType) || IsUnityEvent(aType) || IsSerializableClass(aType);
        }
        internal static bool IsUnityEvent(Type aType)
        {
            for (var theType = aType; theType != null; theType = theType.BaseType)
                if (theType.Namespace == "UnityEngine.Events" && theType.Name.StartsWith("UnityEvent")) return !aType.IsAbstract;
            return false;
        }
        internal static bool IsSerializableClass(Type aType)
        {
            return aType.IsClass && !aType.IsAbstract && aType.IsDefined(typeof(SerializableAttribute), false) &&
                   !typeof(Delegate).IsAssignableFrom(aType) && !typeof(Object).IsAssignableFrom(aType) &&
                   aType.Assembly != typeof(object).Assembly && !(aType.Namespace ?? "").StartsWith("System");
        }
    }
}
