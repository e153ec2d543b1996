// Stand-in for the Unity engine (UnityEngine.Networking.UnityWebRequest, UnityWebRequestAsyncOperation,
// UnityWebRequestTexture): real HTTP through one HttpClient on a worker task; the result is applied on the
// player loop (EnginePlayer.Post), so isDone turns true on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient _Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> _Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        CancellationTokenSource _Cancel;
        UnityWebRequestAsyncOperation _Operation;
        bool _Disposed;
        long _Received, _Length;

        // Host -> origin that its requests go to instead: the player points a fixed host the code names at this machine.
        public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();

        public UnityWebRequest(string aUrl, string aMethod)
        {
            url = aUrl;
            method = aMethod;
        }

        public static UnityWebRequest Get(string aUrl)
        {
            return new UnityWebRequest(aUrl, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public string url { get; set; }
        public string method { get; set; }
        // Seconds; 0 waits for ever.
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref _Received); } }

        public float downloadProgress {
            get {
                if (isDone) return 1f;
                long theLength = Interlocked.Read(ref _Length);
                return theLength > 0 ? Math.Min(1f, (float)downloadedBytes / theLength) : 0f;
            }
        }

        public void SetRequestHeader(string aName, string aValue) { _Headers[aName] = aValue; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            _Operation = new UnityWebRequestAsyncOperation();

            var theMessage = new HttpRequestMessage(new HttpMethod(method), url);
            string theOrigin;
            if (theMessage.RequestUri != null && theMessage.RequestUri.IsAbsoluteUri && Hosts.TryGetValue(theMessage.RequestUri.Host, out theOrigin))
                theMessage.RequestUri = new Uri(new Uri(theOrigin), theMessage.RequestUri.PathAndQuery);
            string theContentType;
            _Headers.TryGetValue("Content-Type", out theContentType);
            if (uploadHandler != null && uploadHandler.data != null) {
                theMessage.Content = new ByteArrayContent(uploadHandler.data);
                theMessage.Content.Headers.TryAddWithoutValidation("Content-Type", theContentType ?? "application/octet-stream");
                if (chunkedTransfer) theMessage.Headers.TransferEncodingChunked = true;
            }
            foreach (var theHeader in _Headers) {
                if (!theHeader.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    theMessage.Headers.TryAddWithoutValidation(theHeader.Key, theHeader.Value);
            }

            _Cancel = new CancellationTokenSource();
            if (timeout > 0) _Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var theToken = _Cancel.Token;
            Task.Run(() => Execute(theMessage, theToken));
            return _Operation;
        }

        async Task Execute(HttpRequestMessage aMessage, CancellationToken aToken)
        {
            long theCode = 0;
            string theError = null;
            byte[] theData = null;
            bool theNetworkError = false;
            try {
                using (var theResponse = await _Client.SendAsync(aMessage, HttpCompletionOption.ResponseHeadersRead, aToken)) {
                    theCode = (long)theResponse.StatusCode;
                    Interlocked.Exchange(ref _Length, theResponse.Content.Headers.ContentLength ?? 0);
                    using (var theStream = await theResponse.Content.ReadAsStreamAsync(aToken)) {
                        var theBuffer = new MemoryStream();
                        var theChunk = new byte[65536];
                        int theCount;
                        while ((theCount = await theStream.ReadAsync(theChunk, 0, theChunk.Length, aToken)) > 0) {
                            theBuffer.Write(theChunk, 0, theCount);
                            Interlocked.Add(ref _Received, theCount);
                        }
                        theData = theBuffer.ToArray();
                    }
                    if (theCode >= 400) theError = "HTTP/" + theResponse.Version + " " + theCode + " " + theResponse.ReasonPhrase;
                }
            } catch (Exception e) {
                theNetworkError = true;
                theCode = 0;
                theData = null;
                theError = e is OperationCanceledException ? (_Disposed ? "Request aborted" : "Request timeout") : e.Message;
            }
            aMessage.Dispose();
            EnginePlayer.Post(() => {
                responseCode = theCode;
                error = theError;
                isNetworkError = theNetworkError;
                if (downloadHandler != null) downloadHandler.Receive(theData);
                isDone = true;
                _Operation.isDone = true;
            });
        }

        /// <summary>
        /// Here Dispose only cancels an unfinished request and leaves both handlers as they are.
        /// Unity also disposes the download and upload handlers by default.
        /// </summary>
        public void Dispose()
        {
            _Disposed = true;
            if (_Cancel != null && !isDone) _Cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string aUrl)
        {
            return new UnityWebRequest(aUrl, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
