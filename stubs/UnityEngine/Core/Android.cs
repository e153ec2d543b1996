// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject, AndroidJavaClass): there is no Java VM; every
// construction, call and field read is recorded in AndroidJavaObject.Calls and logged. A call or field of an
// object type gives a new AndroidJavaObject standing for the result; any other type gives its default value.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static readonly List<string> Calls = new List<string>();
        readonly string _Name;

        public AndroidJavaObject(string className, params object[] args) : this(className) { Record("new " + className, args); }
        AndroidJavaObject(string aName) { _Name = aName; }

        public void Call(string methodName, params object[] args) { Record(_Name + "." + methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(Record(_Name + "." + methodName, args)); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Record(_Name + "." + methodName, args)); }
        public T Get<T>(string fieldName) { return Result<T>(Record(_Name + "." + fieldName, null)); }
        public T GetStatic<T>(string fieldName) { return Result<T>(Record(_Name + "." + fieldName, null)); }

        static string Record(string aName, object[] aArgs)
        {
            var theCall = aArgs == null ? aName : aName + "(" + string.Join(", ", aArgs.Select(a => a is AndroidJavaObject o ? o._Name : a)) + ")";
            Calls.Add(theCall);
            Debug.Log("AndroidJava: " + theCall);
            return theCall;
        }

        static T Result<T>(string aCall)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(aCall) : default(T);
        }

        public override string ToString() { return _Name; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
