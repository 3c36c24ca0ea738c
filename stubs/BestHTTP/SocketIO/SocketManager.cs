// Stand-in for the BestHTTP client plug-in's Socket.IO manager: one Engine.IO 3 connection (HTTP handshake
// then WebSocket, or WebSocket alone) with its pings, reconnection and root-namespace socket.
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP.Extensions;
using BestHTTP.SocketIO.JsonEncoders;
using BestHTTP.SocketIO.Transports;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    /// <summary>
    /// Opens the connection, keeps it alive with pings, and opens it again when it is lost (the
    /// socket then raises disconnect, reconnecting and, once back, reconnect and connect). Everything
    /// runs on the player loop's thread; events sent while the connection is not open wait for it.
    /// </summary>
    public sealed class SocketManager : IHeartbeat
    {
        public enum States
        {
            Initial,
            Opening,
            Open,
            Paused,
            Reconnecting,
            Closed
        }

        private readonly List<Packet> _waiting = new List<Packet>();
        private BestHTTP.WebSocket.WebSocket _webSocket;
        private HTTPRequest _handshakeRequest;
        private bool _probing;
        private Packet _binaryPending;
        private int _nextAckId;
        private bool _wasOpen;
        private bool _updatePosted;
        private bool _waitingPong;
        private DateTime _lastTick;
        private DateTime _openStarted;
        private DateTime _lastPing;
        private DateTime _reconnectAt;

        public States State { get; private set; }
        public SocketOptions Options { get; private set; }
        public Uri Uri { get; private set; }
        public HandshakeData Handshake { get; private set; }
        public IJsonEncoder Encoder { get; set; }
        public int ReconnectAttempts { get; private set; }
        /// <summary>The socket of the root namespace.</summary>
        public Socket Socket { get; private set; }

        public SocketManager(Uri uri)
            : this(uri, new SocketOptions())
        {
        }

        public SocketManager(Uri uri, SocketOptions options)
        {
            Uri = uri;
            Options = options ?? new SocketOptions();
            Encoder = new DefaultJSonEncoder();
            Socket = new Socket("/", this);
            State = States.Initial;
            if (Options.AutoConnect)
            {
                Open();
            }
        }

        public void Open()
        {
            if (State != States.Initial && State != States.Closed)
            {
                return;
            }
            State = States.Opening;
            ReconnectAttempts = 0;
            StartConnection();
            PostUpdate();
        }

        /// <summary>Closes the connection for good: no reconnection, and events not yet sent are dropped.</summary>
        public void Close()
        {
            if (State == States.Closed)
            {
                return;
            }
            if (TransportReady)
            {
                _webSocket.Send("1");
            }
            State = States.Closed;
            DropTransport();
            Socket.SetOpen(false);
            Socket.ClearAcks();
            _waiting.Clear();
        }

        void IHeartbeat.OnHeartbeatUpdate(TimeSpan dif)
        {
            DateTime now = DateTime.UtcNow;
            switch (State)
            {
                case States.Opening:
                    if (now - _openStarted > Options.Timeout)
                    {
                        Socket.Raise("connect_timeout", null, Options.Timeout.TotalMilliseconds);
                        ConnectionLost("connect timeout");
                    }
                    break;
                case States.Reconnecting:
                    if (now >= _reconnectAt)
                    {
                        ReconnectAttempts++;
                        Socket.Raise("reconnect_attempt", null, ReconnectAttempts);
                        Socket.Raise("reconnecting", null, ReconnectAttempts);
                        State = States.Opening;
                        StartConnection();
                    }
                    break;
                case States.Open:
                    if (Handshake == null || !TransportReady)
                    {
                        break;
                    }
                    if (_waitingPong && now - _lastPing > Handshake.PingTimeout)
                    {
                        ConnectionLost("ping timeout");
                    }
                    else if (!_waitingPong && now - _lastPing >= Handshake.PingInterval)
                    {
                        _webSocket.Send("2");
                        _lastPing = now;
                        _waitingPong = true;
                    }
                    break;
            }
        }

        internal int NextAckId()
        {
            return _nextAckId++;
        }

        /// <summary>Sends a packet now if the connection is open, otherwise once it is.</summary>
        internal void Send(Packet packet)
        {
            if (State == States.Closed)
            {
                return;
            }
            if (State != States.Open || !TransportReady)
            {
                _waiting.Add(packet);
                return;
            }
            Write(packet);
        }

        private bool TransportReady
        {
            get { return _webSocket != null && _webSocket.IsOpen && !_probing; }
        }

        private void Write(Packet packet)
        {
            _webSocket.Send("4" + packet.Encode());
            foreach (byte[] attachment in packet.Attachments)
            {
                // On a WebSocket, a binary message carries its Engine.IO type (4, message) in its first byte.
                byte[] framed = new byte[attachment.Length + 1];
                framed[0] = 4;
                Buffer.BlockCopy(attachment, 0, framed, 1, attachment.Length);
                _webSocket.Send(framed);
            }
        }

        private void Flush()
        {
            if (State != States.Open || !TransportReady)
            {
                return;
            }
            Packet[] waiting = _waiting.ToArray();
            _waiting.Clear();
            foreach (Packet packet in waiting)
            {
                Write(packet);
            }
        }

        private void PostUpdate()
        {
            if (_updatePosted)
            {
                return;
            }
            _updatePosted = true;
            _lastTick = DateTime.UtcNow;
            PlayerLoop.Post(Update);
        }

        private void Update()
        {
            _updatePosted = false;
            if (State == States.Closed)
            {
                return;
            }
            DateTime now = DateTime.UtcNow;
            ((IHeartbeat)this).OnHeartbeatUpdate(now - _lastTick);
            if (State != States.Closed)
            {
                PostUpdate();
            }
        }

        private void StartConnection()
        {
            _openStarted = DateTime.UtcNow;
            _binaryPending = null;
            _waitingPong = false;
            if (Options.ConnectWith == TransportTypes.Polling)
            {
                _handshakeRequest = new HTTPRequest(BuildUri(false, null), OnHandshakeResponse);
                _handshakeRequest.Timeout = Options.Timeout;
                _handshakeRequest.Send();
            }
            else
            {
                OpenWebSocket(null);
            }
        }

        private Uri BuildUri(bool webSocket, string sid)
        {
            bool secure = Uri.Scheme == "wss" || Uri.Scheme == "https";
            string scheme = webSocket ? (secure ? "wss" : "ws") : (secure ? "https" : "http");
            string path = Uri.AbsolutePath;
            if (path == "/" || path.Length == 0)
            {
                path = "/socket.io/";
            }
            else if (!path.EndsWith("/", StringComparison.Ordinal))
            {
                path += "/";
            }
            StringBuilder query = new StringBuilder("EIO=3&transport=");
            query.Append(webSocket ? "websocket" : "polling");
            if (sid != null)
            {
                query.Append("&sid=").Append(Uri.EscapeDataString(sid));
            }
            if (Uri.Query.Length > 1)
            {
                query.Append('&').Append(Uri.Query.Substring(1));
            }
            if (Options.AdditionalQueryParams != null)
            {
                foreach (KeyValuePair<string, string> param in Options.AdditionalQueryParams)
                {
                    query.Append('&').Append(Uri.EscapeDataString(param.Key)).Append('=').Append(Uri.EscapeDataString(param.Value ?? ""));
                }
            }
            return new Uri(scheme + "://" + Uri.Authority + path + "?" + query);
        }

        /// <summary>The HTTP handshake's answer: Engine.IO packets, each as its length, a colon and its text.</summary>
        private void OnHandshakeResponse(HTTPRequest request, HTTPResponse response)
        {
            if (request != _handshakeRequest || State == States.Closed)
            {
                return;
            }
            _handshakeRequest = null;
            if (response == null || !response.IsSuccess)
            {
                RaiseError(SocketIOErrors.Internal, response == null
                    ? (request.Exception != null ? request.Exception.Message : request.State.ToString())
                    : "handshake answered " + response.StatusCode);
                ConnectionLost("transport error");
                return;
            }
            Handshake = null;
            string payload = response.DataAsText ?? "";
            int i = 0;
            while (i < payload.Length)
            {
                int colon = payload.IndexOf(':', i);
                int length;
                if (colon < 0 || !int.TryParse(payload.Substring(i, colon - i), out length) || colon + 1 + length > payload.Length)
                {
                    break;
                }
                HandleEnginePacket(payload.Substring(colon + 1, length));
                i = colon + 1 + length;
            }
            if (Handshake == null)
            {
                RaiseError(SocketIOErrors.BadHandshakeMethod, "no handshake in the answer");
                ConnectionLost("transport error");
                return;
            }
            // The connection moves on to a WebSocket: it is probed first, then upgraded.
            _probing = true;
            OpenWebSocket(Handshake.Sid);
        }

        private void OpenWebSocket(string sid)
        {
            BestHTTP.WebSocket.WebSocket webSocket = new BestHTTP.WebSocket.WebSocket(BuildUri(true, sid));
            webSocket.OnOpen = ws =>
            {
                if (ws == _webSocket && _probing)
                {
                    ws.Send("2probe");
                }
            };
            webSocket.OnMessage = (ws, text) =>
            {
                if (ws == _webSocket)
                {
                    HandleEnginePacket(text);
                }
            };
            webSocket.OnBinary = (ws, data) =>
            {
                if (ws == _webSocket)
                {
                    HandleBinary(data);
                }
            };
            webSocket.OnClosed = (ws, code, message) =>
            {
                if (ws == _webSocket)
                {
                    ConnectionLost("transport close");
                }
            };
            webSocket.OnError = (ws, e) =>
            {
                if (ws == _webSocket)
                {
                    RaiseError(SocketIOErrors.Internal, e.Message);
                    ConnectionLost("transport error");
                }
            };
            _webSocket = webSocket;
            webSocket.Open();
        }

        private void HandleEnginePacket(string text)
        {
            if (text.Length == 0 || State == States.Closed)
            {
                return;
            }
            string data = text.Substring(1);
            switch (text[0])
            {
                case '0':
                    Handshake = HandshakeData.Parse(data);
                    _lastPing = DateTime.UtcNow;
                    _waitingPong = false;
                    break;
                case '1':
                    ConnectionLost("transport close");
                    break;
                case '2':
                    if (_webSocket != null && _webSocket.IsOpen)
                    {
                        _webSocket.Send("3" + data);
                    }
                    break;
                case '3':
                    if (_probing && data == "probe")
                    {
                        _webSocket.Send("5");
                        _probing = false;
                        Flush();
                    }
                    else if (_waitingPong)
                    {
                        _waitingPong = false;
                        Socket.Raise("pong", null, (DateTime.UtcNow - _lastPing).TotalMilliseconds);
                    }
                    break;
                case '4':
                    {
                        Packet packet = Packet.Parse(data);
                        if (!packet.HasAllAttachment)
                        {
                            _binaryPending = packet;
                        }
                        else
                        {
                            Dispatch(packet);
                        }
                        break;
                    }
            }
        }

        private void HandleBinary(byte[] data)
        {
            if (_binaryPending == null)
            {
                return;
            }
            byte[] attachment = data;
            if (data.Length > 0 && data[0] == 4)
            {
                attachment = new byte[data.Length - 1];
                Buffer.BlockCopy(data, 1, attachment, 0, attachment.Length);
            }
            _binaryPending.Attachments.Add(attachment);
            if (_binaryPending.HasAllAttachment)
            {
                Packet packet = _binaryPending;
                _binaryPending = null;
                Dispatch(packet);
            }
        }

        private void Dispatch(Packet packet)
        {
            // Packets for any namespace other than the root are dropped in this stub, unlike
            // BestHTTP, whose manager keeps one socket for each namespace and hands each packet to
            // that socket.
            if (packet.Namespace != "/")
            {
                return;
            }
            if (packet.SocketIOEvent == SocketIOEventTypes.Connect)
            {
                bool reconnected = _wasOpen;
                int attempts = ReconnectAttempts;
                State = States.Open;
                _wasOpen = true;
                ReconnectAttempts = 0;
                Flush();
                if (reconnected)
                {
                    Socket.Raise("reconnect", packet, attempts);
                }
            }
            else if (packet.SocketIOEvent == SocketIOEventTypes.Disconnect)
            {
                // The server let this socket go: no reconnection.
                State = States.Closed;
                DropTransport();
                Socket.ClearAcks();
            }
            Socket.OnPacket(packet);
        }

        private void RaiseError(SocketIOErrors code, string message)
        {
            Socket.Raise("error", null, new Error(code, message));
        }

        /// <summary>The connection is gone: the socket hears of it and, if allowed, it is opened again later.</summary>
        private void ConnectionLost(string reason)
        {
            if (State == States.Closed || State == States.Reconnecting)
            {
                return;
            }
            bool wasOpen = State == States.Open;
            // Acks stay: events still waiting are sent, and their acks come, once it is open again.
            DropTransport();
            if (Options.Reconnection && ReconnectAttempts < Options.ReconnectionAttempts)
            {
                State = States.Reconnecting;
                // In this stub the delay doubles with each attempt, up to the maximum, with no
                // random spread; BestHTTP also applies the options' randomization factor to it.
                double delay = Options.ReconnectionDelay.TotalMilliseconds * Math.Pow(2, Math.Min(ReconnectAttempts, 10));
                _reconnectAt = DateTime.UtcNow.AddMilliseconds(Math.Min(delay, Options.ReconnectionDelayMax.TotalMilliseconds));
            }
            else
            {
                State = States.Closed;
                if (ReconnectAttempts > 0)
                {
                    Socket.Raise("reconnect_failed", null);
                }
            }
            if (wasOpen)
            {
                Socket.SetOpen(false);
                Socket.Raise("disconnect", null, reason);
            }
        }

        private void DropTransport()
        {
            if (_handshakeRequest != null)
            {
                _handshakeRequest.Abort();
                _handshakeRequest = null;
            }
            if (_webSocket != null)
            {
                BestHTTP.WebSocket.WebSocket webSocket = _webSocket;
                _webSocket = null;
                webSocket.Close();
            }
            _probing = false;
            _binaryPending = null;
            _waitingPong = false;
        }
    }
}
