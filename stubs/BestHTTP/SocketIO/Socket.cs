// Stand-in for the BestHTTP client plug-in's Socket.IO socket: one namespace of a manager's connection.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO.Events;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    /// <summary>
    /// Events are handed to the callbacks set with On, on the player loop's thread. Emit sends an
    /// event; byte[] arguments go as binary attachments; an ack callback gets the server's answer.
    /// </summary>
    public sealed class Socket
    {
        private readonly Dictionary<string, List<SocketIOCallback>> _callbacks = new Dictionary<string, List<SocketIOCallback>>();
        private readonly Dictionary<int, KeyValuePair<Packet, SocketIOAckCallback>> _acks = new Dictionary<int, KeyValuePair<Packet, SocketIOAckCallback>>();

        public SocketManager Manager { get; private set; }
        public string Namespace { get; private set; }
        public bool IsOpen { get; private set; }

        internal Socket(string nsp, SocketManager manager)
        {
            Namespace = nsp;
            Manager = manager;
        }

        /// <summary>The connection's session id, with the namespace before it outside the root namespace.</summary>
        public string Id
        {
            get
            {
                string sid = Manager.Handshake != null ? Manager.Handshake.Sid : "";
                return Namespace == "/" ? sid : Namespace + "#" + sid;
            }
        }

        public void On(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (!_callbacks.TryGetValue(eventName, out list))
            {
                list = new List<SocketIOCallback>();
                _callbacks[eventName] = list;
            }
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback)
        {
            On(EventName(type), callback);
        }

        public void Off()
        {
            _callbacks.Clear();
        }

        public void Off(string eventName)
        {
            _callbacks.Remove(eventName);
        }

        public void Off(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (_callbacks.TryGetValue(eventName, out list))
            {
                list.Remove(callback);
            }
        }

        public Socket Emit(string eventName, params object[] args)
        {
            return Emit(eventName, null, args);
        }

        /// <summary>
        /// Any event name is accepted here, unlike BestHTTP, whose Emit throws for reserved event
        /// names such as connect or disconnect.
        /// </summary>
        public Socket Emit(string eventName, SocketIOAckCallback callback, params object[] args)
        {
            List<object> list = new List<object> { eventName };
            List<byte[]> attachments = new List<byte[]>();
            if (args != null)
            {
                foreach (object arg in args)
                {
                    byte[] bytes = arg as byte[];
                    if (bytes != null)
                    {
                        list.Add(new Dictionary<string, object> { { "_placeholder", true }, { "num", attachments.Count } });
                        attachments.Add(bytes);
                    }
                    else
                    {
                        list.Add(arg);
                    }
                }
            }
            SocketIOEventTypes type = attachments.Count > 0 ? SocketIOEventTypes.BinaryEvent : SocketIOEventTypes.Event;
            int id = callback != null ? Manager.NextAckId() : -1;
            Packet packet = new Packet(type, Namespace, id, Manager.Encoder.Encode(list), attachments);
            if (callback != null)
            {
                _acks[id] = new KeyValuePair<Packet, SocketIOAckCallback>(packet, callback);
            }
            Manager.Send(packet);
            return this;
        }

        internal static string EventName(SocketIOEventTypes type)
        {
            switch (type)
            {
                case SocketIOEventTypes.Connect:
                    return "connect";
                case SocketIOEventTypes.Disconnect:
                    return "disconnect";
                case SocketIOEventTypes.Error:
                    return "error";
                default:
                    return type.ToString().ToLowerInvariant();
            }
        }

        internal void SetOpen(bool open)
        {
            IsOpen = open;
        }

        /// <summary>Hands a whole packet (its attachments in) of this namespace to the callbacks.</summary>
        internal void OnPacket(Packet packet)
        {
            switch (packet.SocketIOEvent)
            {
                case SocketIOEventTypes.Connect:
                    IsOpen = true;
                    Raise("connect", packet);
                    break;
                case SocketIOEventTypes.Disconnect:
                    IsOpen = false;
                    Raise("disconnect", packet, "io server disconnect");
                    break;
                case SocketIOEventTypes.Error:
                    Raise("error", packet, new Error(SocketIOErrors.Custom, packet.Payload));
                    break;
                case SocketIOEventTypes.Event:
                case SocketIOEventTypes.BinaryEvent:
                    {
                        List<object> args = DecodeArgs(packet);
                        if (args.Count == 0 || args[0] == null)
                        {
                            return;
                        }
                        string eventName = args[0].ToString();
                        args.RemoveAt(0);
                        Raise(eventName, packet, args.ToArray());
                        break;
                    }
                case SocketIOEventTypes.Ack:
                case SocketIOEventTypes.BinaryAck:
                    {
                        KeyValuePair<Packet, SocketIOAckCallback> ack;
                        if (!_acks.TryGetValue(packet.Id, out ack))
                        {
                            return;
                        }
                        _acks.Remove(packet.Id);
                        try
                        {
                            ack.Value(this, ack.Key, DecodeArgs(packet).ToArray());
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        break;
                    }
            }
        }

        /// <summary>Raises an event of the connection itself (connect_timeout, reconnecting, ...).</summary>
        internal void Raise(string eventName, Packet packet, params object[] args)
        {
            List<SocketIOCallback> list;
            if (!_callbacks.TryGetValue(eventName, out list))
            {
                return;
            }
            foreach (SocketIOCallback callback in list.ToArray())
            {
                try
                {
                    callback(this, packet, args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Acks not yet answered are dropped when the connection is given up.</summary>
        internal void ClearAcks()
        {
            _acks.Clear();
        }

        private List<object> DecodeArgs(Packet packet)
        {
            if (string.IsNullOrEmpty(packet.Payload))
            {
                return new List<object>();
            }
            List<object> args = Manager.Encoder.Decode(packet.Payload) ?? new List<object>();
            for (int i = 0; i < args.Count; i++)
            {
                args[i] = Attach(args[i], packet);
            }
            return args;
        }

        /// <summary>Puts each binary attachment in place of its placeholder.</summary>
        private static object Attach(object value, Packet packet)
        {
            Dictionary<string, object> map = value as Dictionary<string, object>;
            if (map != null)
            {
                object placeholder;
                if (map.TryGetValue("_placeholder", out placeholder) && true.Equals(placeholder) && map.ContainsKey("num"))
                {
                    int num = Convert.ToInt32(map["num"]);
                    return num >= 0 && num < packet.Attachments.Count ? packet.Attachments[num] : null;
                }
                foreach (string key in new List<string>(map.Keys))
                {
                    map[key] = Attach(map[key], packet);
                }
                return map;
            }
            List<object> list = value as List<object>;
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    list[i] = Attach(list[i], packet);
                }
            }
            return value;
        }
    }
}
