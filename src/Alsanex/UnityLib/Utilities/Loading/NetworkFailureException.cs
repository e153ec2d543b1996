using System;

namespace Alsanex.UnityLib.Utilities.Loading
{
    /// <summary>
    /// The request could not reach the server (no connection, DNS or transport failure).
    /// </summary>
    public class NetworkFailureException : Exception
    {
        public NetworkFailureException() : base("Network failure") {}
    }
}
