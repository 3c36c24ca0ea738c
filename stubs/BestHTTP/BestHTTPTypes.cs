// Stand-in for the BestHTTP client plug-in: the types its delegates and interfaces in src/BestHTTP name, as yet without members.
namespace BestHTTP
{
    public class HTTPRequest
    {
    }

    public class HTTPResponse
    {
    }

    internal class ConnectionBase
    {
    }
}

namespace BestHTTP.Futures
{
    public interface IFuture<T>
    {
    }
}

namespace BestHTTP.ServerSentEvents
{
    public class EventSource
    {
    }

    public sealed class Message
    {
    }
}

namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
    }

    public sealed class Packet
    {
    }
}

namespace BestHTTP.WebSocket
{
    public sealed class WebSocket
    {
    }

    public sealed class WebSocketResponse : HTTPResponse
    {
    }
}

namespace BestHTTP.WebSocket.Frames
{
    public sealed class WebSocketFrame
    {
    }

    public sealed class WebSocketFrameReader
    {
    }
}
