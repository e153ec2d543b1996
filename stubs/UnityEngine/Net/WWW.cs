// Stand-in for the Unity engine (UnityEngine.WWW URL escaping and UnityEngine.WWWForm): form-style escaping
// ('+' for space, lower-case %xx) through System.Web.HttpUtility.
using System.Collections.Generic;
using System.Web;

namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string aText) { return HttpUtility.UrlEncode(aText); }
        public static string UnEscapeURL(string aText) { return HttpUtility.UrlDecode(aText); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string aName, string aValue) { _Fields.Add(new KeyValuePair<string, string>(aName, aValue)); }
    }
}
