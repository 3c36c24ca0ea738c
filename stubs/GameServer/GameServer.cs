// Stand-in for the game's servers: answers the client's API requests and serves the version
// server's files, on System.Net.HttpListener bound to 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// One server on one port. Its paths:
    ///   /app/API           the application server (POST, JSON body, answers data_headers and data)
    ///   /patch/FILE        the resource and version servers (files of Data/patch)
    ///   /serverlist        the server list, pointing every address at this server
    ///   /socket.io/        the node (realtime) server: Socket.IO for battles (NodeEndpoint)
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const string AppPath = "/app/";
        public const string PatchPath = "/patch/";
        public const string ServerListPath = "/serverlist";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Apis _apis;
        private readonly NodeEndpoint _node;
        private readonly string _patchDir;
        private Task _loop;

        public int Port { get; private set; }
        public string DataDir { get; private set; }
        public UserStore Users { get; private set; }
        /// <summary>Who waits for a battle, who is paired, and the open rooms.</summary>
        public Matchmaking Matching { get; private set; }
        /// <summary>The battles of the node server: who joined which, and what went between them.</summary>
        public NodeBattles Battles { get; private set; }
        /// <summary>The billing service the payments ask whether an order is paid.</summary>
        public Billing Billing { get; private set; }
        /// <summary>The logs the clients sent.</summary>
        public ClientLogs ClientLogs { get; private set; } = new ClientLogs();
        /// <summary>The login queue and the anti-addiction rules, with each account's place and play time.</summary>
        public EventState Events { get; private set; } = new EventState();

        /// <summary>
        /// The tutorial step a new account starts at: 0, the tutorial's start, unless set (100 is
        /// the tutorial done).
        /// </summary>
        public int NewUserTutorialStep { get; set; }

        /// <summary>When set, every answer of the application server waits this long first.</summary>
        public TimeSpan AnswerDelay { get; set; }

        /// <summary>When set, the application server answers every request with this HTTP status.</summary>
        public int ForcedHttpStatus { get; set; }

        /// <summary>
        /// A server on the port (0: a free one) with its data in dataDir (null: the Data folder
        /// beside the program). A state file keeps the users between runs when one is named.
        /// </summary>
        public Server(int port, string dataDir = null, string stateFile = null)
        {
            DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "Data");
            _patchDir = Path.Combine(DataDir, "patch");
            Port = port > 0 ? port : FreePort();
            Users = new UserStore(stateFile);
            Matching = new Matchmaking(Users);
            Billing = new Billing(DataDir);
            _apis = new Apis(this);
            Battles = new NodeBattles(Users, Matching);
            _node = new NodeEndpoint(Battles);
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        }

        /// <summary>host:port of this server.</summary>
        public string HostAndPort
        {
            get { return "127.0.0.1:" + Port; }
        }

        public void Start()
        {
            _listener.Start();
            _loop = Task.Run(Listen);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (path.StartsWith(AppPath, StringComparison.Ordinal))
                {
                    await HandleApi(context, path.Substring(AppPath.Length)).ConfigureAwait(false);
                }
                else if (path.StartsWith(PatchPath, StringComparison.Ordinal))
                {
                    ServeFile(context, path.Substring(PatchPath.Length));
                }
                else if (path.StartsWith(NodeEndpoint.Path, StringComparison.Ordinal))
                {
                    await _node.Handle(context).ConfigureAwait(false);
                }
                else if (path == ServerListPath)
                {
                    WriteText(context, 200, ServerList().ToJsonString(), "application/json");
                }
                else
                {
                    WriteText(context, 404, "not found", "text/plain");
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try
                {
                    WriteText(context, 500, "server error", "text/plain");
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// A request's parameters; a name sent twice (a task's field hiding its base's) keeps its
        /// last value. Null when the body is no object.
        /// </summary>
        private static JsonObject ParseParams(string body)
        {
            using (JsonDocument document = JsonDocument.Parse(body))
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                {
                    return null;
                }
                JsonObject parameters = new JsonObject();
                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                {
                    parameters[property.Name] = JsonNode.Parse(property.Value.GetRawText());
                }
                return parameters;
            }
        }

        private async Task HandleApi(HttpListenerContext context, string api)
        {
            if (AnswerDelay > TimeSpan.Zero)
            {
                await Task.Delay(AnswerDelay).ConfigureAwait(false);
            }
            if (ForcedHttpStatus != 0)
            {
                WriteText(context, ForcedHttpStatus, "forced status", "text/plain");
                return;
            }
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync().ConfigureAwait(false);
            }
            JsonObject parameters = null;
            if (!string.IsNullOrWhiteSpace(body))
            {
                try
                {
                    parameters = ParseParams(body);
                }
                catch (Exception)
                {
                    parameters = null;
                }
            }
            if (parameters == null)
            {
                parameters = new JsonObject();
            }
            Request request = new Request(api, parameters,
                context.Request.Headers["UDID"] ?? "",
                context.Request.Headers["SID"] ?? "",
                context.Request.Headers["VIEWER_ID"] ?? "");
            JsonObject answer = _apis.Answer(request);
            if (answer == null)
            {
                WriteText(context, 404, "no such api: " + api, "text/plain");
                return;
            }
            WriteText(context, 200, answer.ToJsonString(), "application/json");
        }

        private void ServeFile(HttpListenerContext context, string relative)
        {
            string full = Path.GetFullPath(Path.Combine(_patchDir, relative));
            string root = Path.GetFullPath(_patchDir) + Path.DirectorySeparatorChar;
            if (relative == ResourceManifest.Path)
            {
                WriteText(context, 200, ResourceManifest.Build(Path.Combine(_patchDir, ResourceManifest.Folder)), "text/plain");
                return;
            }
            if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
            {
                WriteText(context, 404, "not found", "text/plain");
                return;
            }
            byte[] bytes = File.ReadAllBytes(full);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The server list: one entry for every platform and channel, all on this server.</summary>
        private JsonArray ServerList()
        {
            JsonObject entry = new JsonObject();
            entry["platform"] = "all";
            entry["channel"] = "all";
            entry["isDebug"] = "0";
            entry["server"] = "local";
            entry["address"] = "http://" + HostAndPort + AppPath;
            entry["res_url"] = "http://" + HostAndPort + PatchPath;
            entry["node_url"] = HostAndPort;
            entry["version_url"] = HostAndPort + PatchPath;
            entry["appVer"] = "all";
            entry["banshu_res_dir"] = "";
            entry["resVer"] = "";
            entry["downLoadType"] = "1";
            entry["isGrey"] = "0";
            entry["isBigNotDownload"] = "0";
            entry["NtTitleTypeList"] = "";
            entry["NtTitleAgeText"] = "";
            return new JsonArray(entry);
        }

        private static void WriteText(HttpListenerContext context, int status, string text, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    /// <summary>One API request: its path, its JSON parameters and the client's certification headers.</summary>
    public sealed class Request
    {
        public readonly string Api;
        public readonly JsonObject Params;
        public readonly string Udid;
        public readonly string SessionId;
        public readonly int ViewerId;

        public Request(string api, JsonObject parameters, string udid, string sessionId, string viewerId)
        {
            Api = api;
            Params = parameters;
            Udid = udid;
            SessionId = sessionId;
            int id;
            ViewerId = int.TryParse(viewerId, out id) ? id : 0;
        }

        public string Text(string key)
        {
            JsonNode node = Params[key];
            return node == null ? "" : node.ToString();
        }

        public int Int(string key)
        {
            int value;
            return int.TryParse(Text(key), out value) ? value : 0;
        }
    }
}
