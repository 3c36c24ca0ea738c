// Stand-in for the BestHTTP client plug-in's WebSocket, handing on to System.Net.WebSockets.ClientWebSocket.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
    /// <summary>
    /// One WebSocket connection. Its events are raised on the player loop's thread; sends go out in
    /// the order they are made.
    /// </summary>
    public sealed class WebSocket
    {
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly object _sendLock = new object();
        private Task _sendChain = Task.CompletedTask;
        private bool _closedRaised;

        public Uri Uri { get; private set; }
        public WebSocketStates State { get; private set; }

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        public WebSocket(Uri uri)
        {
            Uri = uri;
            State = WebSocketStates.Connecting;
        }

        public bool IsOpen
        {
            get { return State == WebSocketStates.Open; }
        }

        public void Open()
        {
            Task.Run(Run);
        }

        public void Send(string message)
        {
            Enqueue(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);
        }

        public void Send(byte[] buffer)
        {
            Enqueue(buffer, WebSocketMessageType.Binary);
        }

        /// <summary>Closes with the normal closure code; OnClosed follows.</summary>
        public void Close()
        {
            Close(1000, "Bye!");
        }

        public void Close(ushort code, string message)
        {
            if (State == WebSocketStates.Closing || State == WebSocketStates.Closed)
            {
                return;
            }
            if (State != WebSocketStates.Open)
            {
                State = WebSocketStates.Closing;
                _cancel.Cancel();
                return;
            }
            State = WebSocketStates.Closing;
            lock (_sendLock)
            {
                _sendChain = _sendChain.ContinueWith(async _ =>
                {
                    try
                    {
                        await _socket.CloseOutputAsync((WebSocketCloseStatus)code, message, CancellationToken.None).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        _cancel.Cancel();
                    }
                }).Unwrap();
            }
            // The other side answers the close; a peer that does not is let go after a while.
            _cancel.CancelAfter(TimeSpan.FromSeconds(5));
        }

        private void Enqueue(byte[] data, WebSocketMessageType type)
        {
            if (State != WebSocketStates.Open)
            {
                return;
            }
            lock (_sendLock)
            {
                _sendChain = _sendChain.ContinueWith(async _ =>
                {
                    try
                    {
                        await _socket.SendAsync(new ArraySegment<byte>(data), type, true, _cancel.Token).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        Fail(e);
                    }
                }).Unwrap();
            }
        }

        private async Task Run()
        {
            try
            {
                await _socket.ConnectAsync(UnityEngine.Networking.ServerRedirect.Apply(Uri), _cancel.Token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Fail(e);
                return;
            }
            PlayerLoop.Post(() =>
            {
                if (State != WebSocketStates.Connecting)
                {
                    return;
                }
                State = WebSocketStates.Open;
                if (OnOpen != null)
                {
                    OnOpen(this);
                }
            });

            byte[] buffer = new byte[16 * 1024];
            MemoryStream message = new MemoryStream();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        ushort code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.Empty);
                        string reason = result.CloseStatusDescription ?? "";
                        if (_socket.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                        {
                            await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                        }
                        RaiseClosed(code, reason);
                        return;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(data);
                        PlayerLoop.Post(() =>
                        {
                            if (OnMessage != null && State == WebSocketStates.Open)
                            {
                                OnMessage(this, text);
                            }
                        });
                    }
                    else
                    {
                        PlayerLoop.Post(() =>
                        {
                            if (OnBinary != null && State == WebSocketStates.Open)
                            {
                                OnBinary(this, data);
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                if (State == WebSocketStates.Closing)
                {
                    RaiseClosed(1000, "");
                }
                else
                {
                    Fail(e);
                }
            }
        }

        private void RaiseClosed(ushort code, string reason)
        {
            PlayerLoop.Post(() =>
            {
                if (_closedRaised)
                {
                    return;
                }
                _closedRaised = true;
                State = WebSocketStates.Closed;
                _socket.Dispose();
                if (OnClosed != null)
                {
                    OnClosed(this, code, reason);
                }
            });
        }

        private void Fail(Exception e)
        {
            PlayerLoop.Post(() =>
            {
                if (_closedRaised)
                {
                    return;
                }
                _closedRaised = true;
                bool closing = State == WebSocketStates.Closing;
                State = WebSocketStates.Closed;
                _cancel.Cancel();
                _socket.Dispose();
                if (closing)
                {
                    if (OnClosed != null)
                    {
                        OnClosed(this, 1000, "");
                    }
                }
                else if (OnError != null)
                {
                    OnError(this, e);
                }
            });
        }
    }

    /// <summary>The answer to a WebSocket upgrade request; named by the extension interface.</summary>
    public sealed class WebSocketResponse : HTTPResponse
    {
        /// <summary>
        /// In this stub the class holds only the status of the upgrade answer; in BestHTTP the
        /// WebSocket response also carries the connection's frames.
        /// </summary>
        public WebSocketResponse(HTTPRequest request, int statusCode, string message)
            : base(request, statusCode, message, null)
        {
        }
    }
}
