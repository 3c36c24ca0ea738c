// Stand-in for the Messaging plug-in's MessagePack serializer: the game's chat files import it and call none of it.
namespace Messaging
{
    public static class MsgPackSerializer
    {
    }
}
