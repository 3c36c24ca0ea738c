/*
 * Map-header decoder with the same shape as IArrayHeaderDecoder: a uint result plus readSize.
 */
namespace MessagePack.Decoders
{
    interface IMapHeaderDecoder
    {
        uint Read(byte[] bytes, int offset, out int readSize);
    }
}
