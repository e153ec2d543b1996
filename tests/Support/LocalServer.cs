/*
 * Serves canned HTTP answers to tests: a test stores a status and body per path with Put, and a
 * background loop started by the constructor answers each request from that table, or with 404 and
 * an empty body. Answers can be replaced while it runs.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Lorneren.Tests.Support
{
    /// <summary>A small HTTP server on 127.0.0.1 that answers each path (query ignored) with what the test put there.</summary>
    public sealed class LocalServer : IDisposable
    {
        readonly HttpListener _Listener = new HttpListener();
        readonly ConcurrentDictionary<string, Tuple<int, byte[]>> _Answers = new ConcurrentDictionary<string, Tuple<int, byte[]>>();

        public string Root { get; }

        public LocalServer()
        {
            // Binding to port 0 lets the system pick a free port, and the probe is stopped so the
            // listener can take that port.
            var theProbe = new TcpListener(IPAddress.Loopback, 0);
            theProbe.Start();
            int thePort = ((IPEndPoint) theProbe.LocalEndpoint).Port;
            theProbe.Stop();
            Root = "http://127.0.0.1:" + thePort + "/";
            _Listener.Prefixes.Add(Root);
            _Listener.Start();
            Task.Run(Serve);
        }

        public void Put(string aPath, string aText, int aStatus = 200) { Put(aPath, Encoding.UTF8.GetBytes(aText), aStatus); }
        /// <summary>
        /// Keys get exactly one leading slash, so "a/b" and "/a/b" both match the request path
        /// /a/b; a later Put replaces the earlier answer.
        /// </summary>
        public void Put(string aPath, byte[] aBody, int aStatus = 200) { _Answers["/" + aPath.TrimStart('/')] = Tuple.Create(aStatus, aBody); }

        async Task Serve()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext theContext;
                // Any failure while waiting, such as after Dispose closes the listener, ends the
                // loop.
                try { theContext = await _Listener.GetContextAsync(); } catch (Exception) { return; }
                var theAnswer = _Answers.TryGetValue(theContext.Request.Url.AbsolutePath, out var a) ? a : Tuple.Create(404, new byte[0]);
                theContext.Response.StatusCode = theAnswer.Item1;
                theContext.Response.ContentLength64 = theAnswer.Item2.Length;
                await theContext.Response.OutputStream.WriteAsync(theAnswer.Item2, 0, theAnswer.Item2.Length);
                theContext.Response.Close();
            }
        }

        public void Dispose() { _Listener.Close(); }
    }
}
