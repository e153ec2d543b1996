using System;

namespace Alsanex.UnityLib.Utilities.Loading
{
    /// <summary>
    /// The server answered, but not with the resource asked for.
    /// </summary>
    public class RequestFailureException : Exception
    {
        public RequestFailureException(string aUrl) : base("Request failed: " + aUrl) {}
    }
}
