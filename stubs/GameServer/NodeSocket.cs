// Stand-in for the game's node (realtime) server, its transport: Socket.IO (Engine.IO 3) on the
// framework's WebSocket support, opened by an HTTP handshake or on a WebSocket at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// The /socket.io/ path: a GET with transport=polling opens a session and answers its handshake
    /// (the client then upgrades it to a WebSocket with its sid); a WebSocket request without a sid
    /// opens a session on the WebSocket at once.
    /// </summary>
    public sealed class NodeEndpoint
    {
        public const string Path = "/socket.io/";
        public const int PingIntervalMs = 25000;
        public const int PingTimeoutMs = 60000;

        private readonly NodeBattles _battles;
        private readonly Dictionary<string, NodeSession> _waitingUpgrade = new Dictionary<string, NodeSession>();

        public NodeEndpoint(NodeBattles battles)
        {
            _battles = battles;
        }

        public async Task Handle(HttpListenerContext context)
        {
            string transport = context.Request.QueryString["transport"];
            string sid = context.Request.QueryString["sid"];
            if (context.Request.IsWebSocketRequest && transport == "websocket")
            {
                NodeSession session = null;
                if (!string.IsNullOrEmpty(sid))
                {
                    lock (_waitingUpgrade)
                    {
                        if (_waitingUpgrade.TryGetValue(sid, out session))
                        {
                            _waitingUpgrade.Remove(sid);
                        }
                    }
                    if (session == null)
                    {
                        Answer(context, 400, "{\"code\":1,\"message\":\"Session ID unknown\"}");
                        return;
                    }
                }
                HttpListenerWebSocketContext ws = await context.AcceptWebSocketAsync(null).ConfigureAwait(false);
                if (session == null)
                {
                    session = new NodeSession(NewSid(), context.Request.QueryString, _battles);
                    session.Connection = context.Response;
                    await session.SendText("0" + session.OpenPacket()).ConfigureAwait(false);
                    await session.SendText("40").ConfigureAwait(false);
                    await session.Run(ws.WebSocket, false).ConfigureAwait(false);
                }
                else
                {
                    session.Connection = context.Response;
                    await session.Run(ws.WebSocket, true).ConfigureAwait(false);
                }
                return;
            }
            if (transport == "polling" && string.IsNullOrEmpty(sid) && context.Request.HttpMethod == "GET")
            {
                NodeSession session = new NodeSession(NewSid(), context.Request.QueryString, _battles);
                lock (_waitingUpgrade)
                {
                    _waitingUpgrade[session.Sid] = session;
                }
                string open = "0" + session.OpenPacket();
                Answer(context, 200, open.Length + ":" + open + "2:40");
                return;
            }
            Answer(context, 400, "{\"code\":0,\"message\":\"Transport unknown\"}");
        }

        private static string NewSid()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(15)).Replace('+', '-').Replace('/', '_');
        }

        private static void Answer(HttpListenerContext context, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=UTF-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    /// <summary>
    /// One client's session: it answers pings, reads Socket.IO events (binary ones with their
    /// attachments) and hands them to the battles, and sends events and acks back in order.
    /// </summary>
    public sealed class NodeSession
    {
        private readonly NodeBattles _battles;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private readonly List<KeyValuePair<byte[], WebSocketMessageType>> _outbox = new List<KeyValuePair<byte[], WebSocketMessageType>>();
        private WebSocket _socket;

        public string Sid { get; private set; }
        public System.Collections.Specialized.NameValueCollection Query { get; private set; }
        public bool IsClosed { get; private set; }
        /// <summary>The HTTP connection the WebSocket runs on.</summary>
        public HttpListenerResponse Connection { get; set; }

        public NodeSession(string sid, System.Collections.Specialized.NameValueCollection query, NodeBattles battles)
        {
            Sid = sid;
            Query = query;
            _battles = battles;
        }

        public string OpenPacket()
        {
            JsonObject open = new JsonObject();
            open["sid"] = Sid;
            open["upgrades"] = new JsonArray();
            open["pingInterval"] = NodeEndpoint.PingIntervalMs;
            open["pingTimeout"] = NodeEndpoint.PingTimeoutMs;
            return open.ToJsonString();
        }

        /// <summary>Reads the WebSocket until it closes or stays silent past the ping timeout.</summary>
        public async Task Run(WebSocket socket, bool upgrading)
        {
            byte[] buffer = new byte[16 * 1024];
            MemoryStream message = new MemoryStream();
            bool connected = !upgrading;
            if (!upgrading)
            {
                Attach(socket);
                _battles.Connected(this);
            }
            JsonArray pendingArgs = null;
            int pendingAck = -1;
            int pendingCount = 0;
            List<byte[]> attachments = new List<byte[]>();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result;
                    using (CancellationTokenSource silence = new CancellationTokenSource(NodeEndpoint.PingIntervalMs + NodeEndpoint.PingTimeoutMs))
                    {
                        result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), silence.Token).ConfigureAwait(false);
                    }
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (result.MessageType == WebSocketMessageType.Binary)
                    {
                        if (pendingArgs == null)
                        {
                            continue;
                        }
                        int skip = data.Length > 0 && data[0] == 4 ? 1 : 0;
                        attachments.Add(data.Skip(skip).ToArray());
                        if (attachments.Count == pendingCount)
                        {
                            Dispatch(pendingArgs, attachments, pendingAck);
                            pendingArgs = null;
                            attachments = new List<byte[]>();
                        }
                        continue;
                    }
                    string text = Encoding.UTF8.GetString(data);
                    if (text.Length == 0)
                    {
                        continue;
                    }
                    string body = text.Substring(1);
                    switch (text[0])
                    {
                        case '1':
                            return;
                        case '2':
                            await SendOn(socket, Encoding.UTF8.GetBytes("3" + body), WebSocketMessageType.Text).ConfigureAwait(false);
                            break;
                        case '5':
                            if (!connected)
                            {
                                connected = true;
                                Attach(socket);
                                _battles.Connected(this);
                            }
                            break;
                        case '4':
                            {
                                if (body.Length == 0)
                                {
                                    break;
                                }
                                char type = body[0];
                                if (type == '1')
                                {
                                    return;
                                }
                                if (type != '2' && type != '5')
                                {
                                    break;
                                }
                                int i = 1;
                                int count = 0;
                                if (type == '5')
                                {
                                    int dash = body.IndexOf('-');
                                    count = int.Parse(body.Substring(1, dash - 1));
                                    i = dash + 1;
                                }
                                if (i < body.Length && body[i] == '/')
                                {
                                    int comma = body.IndexOf(',', i);
                                    i = comma < 0 ? body.Length : comma + 1;
                                }
                                int start = i;
                                while (i < body.Length && char.IsDigit(body[i]))
                                {
                                    i++;
                                }
                                int ack = i > start ? int.Parse(body.Substring(start, i - start)) : -1;
                                JsonArray args = JsonNode.Parse(body.Substring(i)) as JsonArray;
                                if (args == null)
                                {
                                    break;
                                }
                                if (count > 0)
                                {
                                    pendingArgs = args;
                                    pendingAck = ack;
                                    pendingCount = count;
                                    attachments = new List<byte[]>();
                                }
                                else
                                {
                                    Dispatch(args, new List<byte[]>(), ack);
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception)
            {
                // A client gone silent or its connection cut: the session ends.
            }
            finally
            {
                if (connected)
                {
                    IsClosed = true;
                    _battles.Disconnected(this);
                }
                socket.Dispose();
            }
        }

        /// <summary>The connection is cut (as a network gone): no close handshake; the client finds it lost.</summary>
        public void Drop()
        {
            WebSocket socket = _socket;
            if (socket != null)
            {
                socket.Abort();
            }
            if (Connection != null)
            {
                Connection.Abort();
            }
        }

        /// <summary>Sends an event; byte[] arguments go as binary attachments, others as JSON.</summary>
        public Task Emit(string eventName, params object[] args)
        {
            JsonArray list = new JsonArray(JsonValue.Create(eventName));
            List<byte[]> attachments = new List<byte[]>();
            foreach (object arg in args)
            {
                byte[] bytes = arg as byte[];
                if (bytes != null)
                {
                    JsonObject placeholder = new JsonObject();
                    placeholder["_placeholder"] = true;
                    placeholder["num"] = attachments.Count;
                    list.Add(placeholder);
                    attachments.Add(bytes);
                }
                else
                {
                    list.Add(arg as JsonNode ?? JsonValue.Create(arg));
                }
            }
            string head = attachments.Count > 0 ? "45" + attachments.Count + "-" : "42";
            return SendPacket(head + list.ToJsonString(), attachments);
        }

        /// <summary>Answers the client's ack id with the given values.</summary>
        public Task Ack(int id, params JsonNode[] args)
        {
            return SendPacket("43" + id + new JsonArray(args).ToJsonString(), new List<byte[]>());
        }

        public Task SendText(string text)
        {
            return Send(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text);
        }

        private async Task SendPacket(string text, List<byte[]> attachments)
        {
            // A packet and its attachments go out together.
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await SendLocked(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text).ConfigureAwait(false);
                foreach (byte[] attachment in attachments)
                {
                    byte[] framed = new byte[attachment.Length + 1];
                    framed[0] = 4;
                    Buffer.BlockCopy(attachment, 0, framed, 1, attachment.Length);
                    await SendLocked(framed, WebSocketMessageType.Binary).ConfigureAwait(false);
                }
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private async Task Send(byte[] data, WebSocketMessageType type)
        {
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await SendLocked(data, type).ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private async Task SendLocked(byte[] data, WebSocketMessageType type)
        {
            if (_socket == null)
            {
                // Not upgraded yet: kept until the WebSocket comes.
                _outbox.Add(new KeyValuePair<byte[], WebSocketMessageType>(data, type));
                return;
            }
            if (_socket.State != WebSocketState.Open)
            {
                return;
            }
            try
            {
                await _socket.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // The receive loop sees the connection end.
            }
        }

        private async Task SendOn(WebSocket socket, byte[] data, WebSocketMessageType type)
        {
            await _sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(data), type, true, CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private void Attach(WebSocket socket)
        {
            _sendLock.Wait();
            try
            {
                _socket = socket;
                foreach (KeyValuePair<byte[], WebSocketMessageType> waiting in _outbox)
                {
                    _socket.SendAsync(new ArraySegment<byte>(waiting.Key), waiting.Value, true, CancellationToken.None).GetAwaiter().GetResult();
                }
                _outbox.Clear();
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private void Dispatch(JsonArray args, List<byte[]> attachments, int ack)
        {
            if (args.Count == 0 || args[0] == null)
            {
                return;
            }
            string eventName = args[0].ToString();
            List<object> values = new List<object>();
            for (int i = 1; i < args.Count; i++)
            {
                JsonObject placeholder = args[i] as JsonObject;
                if (placeholder != null && placeholder["_placeholder"] != null && placeholder["num"] != null)
                {
                    int num = (int)placeholder["num"];
                    values.Add(num < attachments.Count ? attachments[num] : null);
                }
                else
                {
                    values.Add(args[i]);
                }
            }
            try
            {
                _battles.OnEvent(this, eventName, values, ack);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// The node's message coding: JSON text, encrypted as the client's CryptAES does (AES-256-CBC,
    /// IV in front, base64), packed as one MessagePack string.
    /// </summary>
    public static class NodeCodec
    {
        private static readonly byte[] NodeKey = SHA256.HashData(Encoding.UTF8.GetBytes("node message key"));

        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = NodeKey;
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV, PaddingMode.PKCS7);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        /// <summary>The text, or null if the data is not the node's.</summary>
        public static string Decrypt(string data)
        {
            try
            {
                byte[] bytes = Convert.FromBase64String(data ?? "");
                if (bytes.Length < 32)
                {
                    return null;
                }
                using (Aes aes = Aes.Create())
                {
                    aes.Key = NodeKey;
                    byte[] plain = aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16), PaddingMode.PKCS7);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>A MessagePack string (fixstr, str8, str16 or str32).</summary>
        public static byte[] PackString(string text)
        {
            byte[] utf8 = Encoding.UTF8.GetBytes(text);
            List<byte> packed = new List<byte>(utf8.Length + 5);
            if (utf8.Length < 32)
            {
                packed.Add((byte)(0xa0 | utf8.Length));
            }
            else if (utf8.Length <= byte.MaxValue)
            {
                packed.Add(0xd9);
                packed.Add((byte)utf8.Length);
            }
            else if (utf8.Length <= ushort.MaxValue)
            {
                packed.Add(0xda);
                packed.Add((byte)(utf8.Length >> 8));
                packed.Add((byte)utf8.Length);
            }
            else
            {
                packed.Add(0xdb);
                packed.Add((byte)(utf8.Length >> 24));
                packed.Add((byte)(utf8.Length >> 16));
                packed.Add((byte)(utf8.Length >> 8));
                packed.Add((byte)utf8.Length);
            }
            packed.AddRange(utf8);
            return packed.ToArray();
        }

        /// <summary>The string a MessagePack string holds, or null if the data is none.</summary>
        public static string UnpackString(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            int length;
            int start;
            byte head = data[0];
            if ((head & 0xe0) == 0xa0)
            {
                length = head & 0x1f;
                start = 1;
            }
            else if (head == 0xd9 && data.Length >= 2)
            {
                length = data[1];
                start = 2;
            }
            else if (head == 0xda && data.Length >= 3)
            {
                length = data[1] << 8 | data[2];
                start = 3;
            }
            else if (head == 0xdb && data.Length >= 5)
            {
                length = data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4];
                start = 5;
            }
            else
            {
                return null;
            }
            return start + length <= data.Length ? Encoding.UTF8.GetString(data, start, length) : null;
        }

        /// <summary>A message as the client packs it for the node.</summary>
        public static byte[] Pack(JsonNode message)
        {
            return PackString(Encrypt(message.ToJsonString()));
        }

        /// <summary>A message the client packed, or null.</summary>
        public static JsonObject Unpack(byte[] data)
        {
            string text = Decrypt(UnpackString(data));
            if (text == null)
            {
                return null;
            }
            try
            {
                return JsonNode.Parse(text) as JsonObject;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
