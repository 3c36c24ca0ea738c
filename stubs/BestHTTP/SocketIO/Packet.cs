// Stand-in for the BestHTTP client plug-in's Socket.IO packet: one Socket.IO protocol packet (revision 4, on Engine.IO 3) and its binary attachments.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP.SocketIO
{
    /// <summary>The Socket.IO packet types, numbered as on the wire.</summary>
    public enum SocketIOEventTypes
    {
        Unknown = -1,
        Connect = 0,
        Disconnect = 1,
        Event = 2,
        Ack = 3,
        Error = 4,
        BinaryEvent = 5,
        BinaryAck = 6
    }

    public sealed class Packet
    {
        public SocketIOEventTypes SocketIOEvent { get; private set; }
        public string Namespace { get; private set; }
        /// <summary>The ack id, or -1 when none is asked for.</summary>
        public int Id { get; internal set; }
        /// <summary>The JSON payload as it came or goes on the wire.</summary>
        public string Payload { get; internal set; }
        public int AttachmentCount { get; private set; }
        /// <summary>The binary attachments, in the order their placeholders number them.</summary>
        public List<byte[]> Attachments { get; private set; }

        internal Packet(SocketIOEventTypes type, string nsp, int id, string payload, List<byte[]> attachments)
        {
            SocketIOEvent = type;
            Namespace = string.IsNullOrEmpty(nsp) ? "/" : nsp;
            Id = id;
            Payload = payload ?? "";
            Attachments = attachments ?? new List<byte[]>();
            AttachmentCount = Attachments.Count;
        }

        /// <summary>True once every binary attachment the packet announced has come.</summary>
        public bool HasAllAttachment
        {
            get { return Attachments.Count >= AttachmentCount; }
        }

        /// <summary>Reads a packet from its text (what follows the Engine.IO message type).</summary>
        internal static Packet Parse(string text)
        {
            int i = 0;
            SocketIOEventTypes type = (SocketIOEventTypes)(text[i++] - '0');
            int attachments = 0;
            if (type == SocketIOEventTypes.BinaryEvent || type == SocketIOEventTypes.BinaryAck)
            {
                int dash = text.IndexOf('-', i);
                attachments = int.Parse(text.Substring(i, dash - i));
                i = dash + 1;
            }
            string nsp = "/";
            if (i < text.Length && text[i] == '/')
            {
                int comma = text.IndexOf(',', i);
                int end = comma < 0 ? text.Length : comma;
                nsp = text.Substring(i, end - i);
                i = comma < 0 ? end : comma + 1;
            }
            int start = i;
            while (i < text.Length && char.IsDigit(text[i]))
            {
                i++;
            }
            int id = i > start ? int.Parse(text.Substring(start, i - start)) : -1;
            Packet packet = new Packet(type, nsp, id, text.Substring(i), null);
            packet.AttachmentCount = attachments;
            return packet;
        }

        /// <summary>The packet's text, to follow the Engine.IO message type.</summary>
        internal string Encode()
        {
            StringBuilder text = new StringBuilder();
            text.Append((int)SocketIOEvent);
            if (SocketIOEvent == SocketIOEventTypes.BinaryEvent || SocketIOEvent == SocketIOEventTypes.BinaryAck)
            {
                text.Append(Attachments.Count).Append('-');
            }
            if (Namespace != "/")
            {
                text.Append(Namespace).Append(',');
            }
            if (Id >= 0)
            {
                text.Append(Id);
            }
            text.Append(Payload);
            return text.ToString();
        }

        public override string ToString()
        {
            return Encode();
        }
    }
}
