// Stand-in for the BestHTTP client plug-in's Socket.IO options, handshake data, errors and JSON encoder.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO.JsonEncoders;
using BestHTTP.SocketIO.Transports;
using PlatformSupport.Collections.ObjectModel;

namespace BestHTTP.SocketIO
{
    public sealed class SocketOptions
    {
        /// <summary>Polling opens with an HTTP request and moves on to a WebSocket; WebSocket opens on one at once.</summary>
        public TransportTypes ConnectWith { get; set; }
        /// <summary>The manager opens its connection as soon as it is made.</summary>
        public bool AutoConnect { get; set; }
        public bool Reconnection { get; set; }
        public int ReconnectionAttempts { get; set; }
        public TimeSpan ReconnectionDelay { get; set; }
        public TimeSpan ReconnectionDelayMax { get; set; }
        /// <summary>How long an opening may take before connect_timeout.</summary>
        public TimeSpan Timeout { get; set; }
        /// <summary>Sent with the query of every request to the server.</summary>
        public ObservableDictionary<string, string> AdditionalQueryParams { get; set; }

        public SocketOptions()
        {
            ConnectWith = TransportTypes.Polling;
            AutoConnect = true;
            Reconnection = true;
            ReconnectionAttempts = int.MaxValue;
            ReconnectionDelay = TimeSpan.FromMilliseconds(1000);
            ReconnectionDelayMax = TimeSpan.FromMilliseconds(5000);
            Timeout = TimeSpan.FromMilliseconds(20000);
        }
    }

    /// <summary>What the server said when the connection opened.</summary>
    public sealed class HandshakeData
    {
        public string Sid { get; private set; }
        public List<string> Upgrades { get; private set; }
        public TimeSpan PingInterval { get; private set; }
        public TimeSpan PingTimeout { get; private set; }

        internal static HandshakeData Parse(string json)
        {
            Dictionary<string, object> fields = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (fields == null || !fields.ContainsKey("sid"))
            {
                return null;
            }
            HandshakeData data = new HandshakeData();
            data.Sid = fields["sid"].ToString();
            data.Upgrades = new List<string>();
            object upgrades;
            if (fields.TryGetValue("upgrades", out upgrades) && upgrades is List<object>)
            {
                foreach (object upgrade in (List<object>)upgrades)
                {
                    data.Upgrades.Add(upgrade.ToString());
                }
            }
            data.PingInterval = TimeSpan.FromMilliseconds(fields.ContainsKey("pingInterval") ? Convert.ToDouble(fields["pingInterval"]) : 25000);
            data.PingTimeout = TimeSpan.FromMilliseconds(fields.ContainsKey("pingTimeout") ? Convert.ToDouble(fields["pingTimeout"]) : 60000);
            return data;
        }
    }

    /// <summary>An error of the connection or one the server sent; handed to the error event.</summary>
    public sealed class Error
    {
        public SocketIOErrors Code { get; private set; }
        public string Message { get; private set; }

        public Error(SocketIOErrors code, string msg)
        {
            Code = code;
            Message = msg;
        }

        public override string ToString()
        {
            return string.Format("Code: {0} Message: \"{1}\"", Code, Message);
        }
    }
}

namespace BestHTTP.SocketIO.JsonEncoders
{
    /// <summary>The encoder managers use unless told otherwise, on MiniJSON.</summary>
    public sealed class DefaultJSonEncoder : IJsonEncoder
    {
        public List<object> Decode(string json)
        {
            object value = MiniJSON.Json.Deserialize(json);
            List<object> list = value as List<object>;
            return list ?? new List<object> { value };
        }

        public string Encode(List<object> obj)
        {
            return MiniJSON.Json.Serialize(obj);
        }
    }
}
