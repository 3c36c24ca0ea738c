// Stand-in for the funapi client plug-in: the game's chat files import these namespaces and call none of them.
namespace funapi.Management
{
    public static class FunapiManager
    {
    }
}

namespace funapi.Network.Http.Protocol
{
    public static class HttpProtocol
    {
    }
}

namespace funapi.Service.Notification
{
    public static class NotificationService
    {
    }
}
