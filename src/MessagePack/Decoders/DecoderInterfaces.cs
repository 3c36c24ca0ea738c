/*
 * Declares one internal decoder interface per MessagePack value kind. Eighteen of the twenty take
 * a byte array and a start offset, return the decoded value, and report through readSize how many
 * bytes were consumed, so a caller can add readSize to offset to reach the next value. Interfaces
 * declared without an access modifier at namespace level are internal, so only this assembly can
 * use or implement them.
 */
using System;

namespace MessagePack.Decoders
{
    interface IArrayHeaderDecoder
    {
        uint Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Unlike every other decoder here, Read takes no buffer, offset or readSize, so its result
    /// comes from the implementing instance, not from input bytes.
    /// </summary>
    interface IBooleanDecoder
    {
        bool Read();
    }

    interface IByteDecoder
    {
        byte Read(byte[] bytes, int offset, out int readSize);
    }

    interface IBytesDecoder
    {
        byte[] Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Returns an ArraySegment&lt;byte&gt;, an array with an offset and a count, instead of a new
    /// byte[]; IStringSegmentDecoder has the same signature.
    /// </summary>
    interface IBytesSegmentDecoder
    {
        ArraySegment<byte> Read(byte[] bytes, int offset, out int readSize);
    }

    interface IDateTimeDecoder
    {
        DateTime Read(byte[] bytes, int offset, out int readSize);
    }

    interface IDoubleDecoder
    {
        double Read(byte[] bytes, int offset, out int readSize);
    }

    interface IExtDecoder
    {
        ExtensionResult Read(byte[] bytes, int offset, out int readSize);
    }

    interface IExtHeaderDecoder
    {
        ExtensionHeader Read(byte[] bytes, int offset, out int readSize);
    }

    interface IInt16Decoder
    {
        short Read(byte[] bytes, int offset, out int readSize);
    }

    interface IInt32Decoder
    {
        int Read(byte[] bytes, int offset, out int readSize);
    }

    interface IInt64Decoder
    {
        long Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Returns only an int and has no out readSize, unlike the value decoders.
    /// </summary>
    interface IReadNextDecoder
    {
        int Read(byte[] bytes, int offset);
    }

    interface ISByteDecoder
    {
        sbyte Read(byte[] bytes, int offset, out int readSize);
    }

    interface ISingleDecoder
    {
        float Read(byte[] bytes, int offset, out int readSize);
    }

    interface IStringDecoder
    {
        string Read(byte[] bytes, int offset, out int readSize);
    }

    interface IStringSegmentDecoder
    {
        ArraySegment<byte> Read(byte[] bytes, int offset, out int readSize);
    }

    interface IUInt16Decoder
    {
        ushort Read(byte[] bytes, int offset, out int readSize);
    }

    interface IUInt32Decoder
    {
        uint Read(byte[] bytes, int offset, out int readSize);
    }

    interface IUInt64Decoder
    {
        ulong Read(byte[] bytes, int offset, out int readSize);
    }
}
