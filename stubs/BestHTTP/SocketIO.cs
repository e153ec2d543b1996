// Stand-in for the BestHTTP Socket.IO client (BestHTTP.SocketIO, its legacy SocketManager API): the members the
// RenderServer calls, handed on to the NuGet package SocketIOClient (Engine.IO 4, polling then WebSocket). Every
// callback runs on the player loop (EnginePlayer.Post), never inside the call that caused it; after Off() none run.
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.JsonEncoders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    public class SocketOptions
    {
        public bool AutoConnect { get; set; }
    }

    public class SocketManager
    {
        private readonly SocketIOClient.SocketIO _Client;
        private bool _Opened;

        // aUri names the Socket.IO endpoint, e.g. http://localhost:3000/socket.io/ (server root + path).
        public SocketManager(Uri aUri, SocketOptions aOptions)
        {
            _Client = new SocketIOClient.SocketIO(new Uri(aUri.GetLeftPart(UriPartial.Authority)),
                new SocketIOClient.SocketIOOptions { Path = aUri.AbsolutePath.TrimEnd('/') });
            Socket = new Socket(_Client);
            if (aOptions.AutoConnect) Open();
        }

        // The root namespace "/".
        public Socket Socket { get; }

        public void Open()
        {
            if (_Opened) return;
            _Opened = true;
            Socket.Watch(_Client.ConnectAsync());
        }

        // Disconnects (waiting a moment for the packet to leave, as the program may end next) and frees the client.
        public void Close()
        {
            Task theDisconnect = _Client.DisconnectAsync();
            Task.WhenAny(theDisconnect, Task.Delay(1000)).Wait();
            Socket.Watch(theDisconnect);
            _Client.Dispose();
        }
    }

    public class Socket
    {
        private readonly SocketIOClient.SocketIO _Client;
        private readonly Dictionary<string, List<SocketIOCallback>> _Callbacks = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketIOClient.SocketIO aClient)
        {
            _Client = aClient;
            _Client.OnConnected += (aSender, aArgs) => Post("connect", null);
            _Client.OnDisconnected += (aSender, aReason) => Post("disconnect", null, aReason);
            _Client.OnError += (aSender, aMessage) => Post("error", null, new Error(SocketIOErrors.Custom, aMessage));
            _Client.OnReconnectError += (aSender, aError) => Post("error", null, new Error(SocketIOErrors.Internal, aError.Message));
            // An event's raw text is [name, arg...]; the packet keeps the event so it can be acknowledged.
            _Client.OnAny((aName, aEvent) =>
            {
                Post(aName, new Packet(aEvent), JsonDecoder.Decode(aEvent.RawText).Skip(1).ToArray());
                return Task.CompletedTask;
            });
        }

        public string Id { get { return _Client.Id; } }

        public void On(SocketIOEventTypes aType, SocketIOCallback aCallback)
        {
            On(aType.ToString().ToLowerInvariant(), aCallback);
        }

        public void On(string aEventName, SocketIOCallback aCallback)
        {
            if (!_Callbacks.TryGetValue(aEventName, out List<SocketIOCallback> theCallbacks))
            {
                _Callbacks[aEventName] = theCallbacks = new List<SocketIOCallback>();
            }
            theCallbacks.Add(aCallback);
        }

        // Removes every callback.
        public void Off()
        {
            _Callbacks.Clear();
        }

        // The server's acknowledgement (raw text [arg...]) comes to aCallback.
        public void Emit(string aEventName, SocketIOAckCallback aCallback, params object[] args)
        {
            Watch(_Client.EmitAsync(aEventName, args, aAck =>
            {
                object[] theArgs = JsonDecoder.Decode(aAck.RawText);
                EnginePlayer.Post(() => aCallback(this, new Packet(null), theArgs));
                return Task.CompletedTask;
            }));
        }

        // Answers a received event's acknowledgement. SocketIOClient cannot send an empty one, so null args (no
        // argument) answers with a single null.
        public void EmitAck(Packet aOriginalPacket, params object[] args)
        {
            Watch(aOriginalPacket.Acknowledge(args ?? new object[] { null }));
        }

        // A failed connect, emit or acknowledgement reaches the Error callbacks.
        internal void Watch(Task aTask)
        {
            aTask.ContinueWith(aFailed => Post("error", null, new Error(SocketIOErrors.Internal, aFailed.Exception.GetBaseException().Message)),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        private void Post(string aEventName, Packet aPacket, params object[] args)
        {
            EnginePlayer.Post(() =>
            {
                if (!_Callbacks.TryGetValue(aEventName, out List<SocketIOCallback> theCallbacks)) return;
                foreach (SocketIOCallback theCallback in theCallbacks.ToArray()) theCallback(this, aPacket, args);
            });
        }
    }

    // A received event (which can be acknowledged) or an acknowledgement (which cannot).
    public class Packet
    {
        private readonly SocketIOClient.IEventContext _Event;

        internal Packet(SocketIOClient.IEventContext aEvent)
        {
            _Event = aEvent;
        }

        internal Task Acknowledge(object[] args)
        {
            if (_Event == null) throw new InvalidOperationException("An acknowledgement packet cannot be acknowledged.");
            return _Event.SendAckDataAsync(args);
        }
    }

    public enum SocketIOErrors { UnknownTransport, UnknownSid, BadHandshakeMethod, BadRequest, Internal, User, Custom }

    public class Error
    {
        public Error(SocketIOErrors aCode, string aMessage)
        {
            Code = aCode;
            Message = aMessage;
        }

        public SocketIOErrors Code { get; }
        public string Message { get; }
    }
}

namespace BestHTTP.SocketIO.Events
{
    public enum SocketIOEventTypes { Connect, Disconnect, Error }

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    public delegate void SocketIOAckCallback(Socket socket, Packet originalPacket, params object[] args);
}

namespace BestHTTP.SocketIO.JsonEncoders
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.IO;

    // Decodes a packet's JSON array into plain values: Dictionary<string, object>, List<object>, string, double, bool, null.
    public static class JsonDecoder
    {
        public static object[] Decode(string aJson)
        {
            var theReader = new JsonTextReader(new StringReader(aJson)) { DateParseHandling = DateParseHandling.None };
            return ((List<object>)ToPlain(JToken.ReadFrom(theReader))).ToArray();
        }

        private static object ToPlain(JToken aToken)
        {
            switch (aToken.Type)
            {
                case JTokenType.Object: return ((JObject)aToken).Properties().ToDictionary(aProperty => aProperty.Name, aProperty => ToPlain(aProperty.Value));
                case JTokenType.Array: return aToken.Select(ToPlain).ToList();
                case JTokenType.Integer:
                case JTokenType.Float: return aToken.Value<double>();
                default: return ((JValue)aToken).Value;
            }
        }
    }
}
