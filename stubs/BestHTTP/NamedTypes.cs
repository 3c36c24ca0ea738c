// Stand-in for the BestHTTP client plug-in: types its delegates and interfaces in src/BestHTTP name, which the game never uses.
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

namespace BestHTTP.WebSocket.Frames
{
    public sealed class WebSocketFrame
    {
    }

    public sealed class WebSocketFrameReader
    {
    }
}
