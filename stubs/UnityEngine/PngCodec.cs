// The PNG reading and writing behind Unity's Texture2D.EncodeToPNG and LoadImage, over zlib streams.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngCodec
    {
        private static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_CrcTable;

        /// <summary>Writes 8-bit RGBA rows, top row first, each with filter type 0.</summary>
        internal static byte[] Encode(int width, int height, byte[] rgba)
        {
            MemoryStream png = new MemoryStream();
            png.Write(s_Signature, 0, s_Signature.Length);
            byte[] header = new byte[13];
            WriteUInt(header, 0, (uint)width);
            WriteUInt(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                int stride = width * 4;
                for (int y = 0; y < height; y++)
                {
                    z.WriteByte(0);
                    z.Write(rgba, y * stride, stride);
                }
            }
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads a PNG into RGBA pixels, top row first; null when the data is not a PNG this reads.</summary>
        internal static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length < 8)
            {
                return null;
            }
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != s_Signature[i])
                {
                    return null;
                }
            }
            int bitDepth = 0;
            int colorType = 0;
            int interlace = 0;
            byte[] palette = null;
            byte[] transparency = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = (int)ReadUInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length > data.Length)
                {
                    return null;
                }
                switch (type)
                {
                    case "IHDR":
                        width = (int)ReadUInt(data, start);
                        height = (int)ReadUInt(data, start + 4);
                        bitDepth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = new byte[length];
                        Array.Copy(data, start, palette, 0, length);
                        break;
                    case "tRNS":
                        transparency = new byte[length];
                        Array.Copy(data, start, transparency, 0, length);
                        break;
                    case "IDAT":
                        idat.Write(data, start, length);
                        break;
                }
                pos = start + length + 4;
                if (type == "IEND")
                {
                    break;
                }
            }
            // Interlaced images give null here, while Unity's LoadImage reads them.
            if (width <= 0 || height <= 0 || interlace != 0)
            {
                return null;
            }
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return null;
            }
            int bitsPerPixel = channels * bitDepth;
            int stride = (width * bitsPerPixel + 7) / 8;
            int bpp = Math.Max(1, bitsPerPixel / 8);
            byte[] raw = new byte[(stride + 1) * height];
            try
            {
                idat.Position = 0;
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                {
                    int read = 0;
                    while (read < raw.Length)
                    {
                        int n = z.Read(raw, read, raw.Length - read);
                        if (n <= 0)
                        {
                            return null;
                        }
                        read += n;
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            byte[] prev = new byte[stride];
            byte[] line = new byte[stride];
            Color32[] pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int rowStart = y * (stride + 1);
                int filter = raw[rowStart];
                Array.Copy(raw, rowStart + 1, line, 0, stride);
                Unfilter(filter, line, prev, bpp);
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = ReadPixel(line, x, bitDepth, colorType, channels, palette, transparency);
                }
                byte[] swap = prev;
                prev = line;
                line = swap;
            }
            return pixels;
        }

        private static void Unfilter(int filter, byte[] line, byte[] prev, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int a = i >= bpp ? line[i - bpp] : 0;
                int b = prev[i];
                int c = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) / 2; break;
                    case 4: add = Paeth(a, b, c); break;
                    default: add = 0; break;
                }
                line[i] = (byte)(line[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        /// <summary>One sample of the line, scaled to 8 bits (palette indices are left as they are).</summary>
        private static int Sample(byte[] line, int index, int bitDepth, bool scale)
        {
            if (bitDepth == 8)
            {
                return line[index];
            }
            if (bitDepth == 16)
            {
                return line[index * 2];
            }
            int perByte = 8 / bitDepth;
            int value = (line[index / perByte] >> ((perByte - 1 - index % perByte) * bitDepth)) & ((1 << bitDepth) - 1);
            return scale ? value * 255 / ((1 << bitDepth) - 1) : value;
        }

        private static int RawSample(byte[] line, int index, int bitDepth)
        {
            if (bitDepth == 16)
            {
                return (line[index * 2] << 8) | line[index * 2 + 1];
            }
            return Sample(line, index, bitDepth, false);
        }

        private static Color32 ReadPixel(byte[] line, int x, int bitDepth, int colorType, int channels, byte[] palette, byte[] trns)
        {
            int i = x * channels;
            switch (colorType)
            {
                case 0:
                {
                    byte g = (byte)Sample(line, i, bitDepth, true);
                    byte alpha = 255;
                    if (trns != null && trns.Length >= 2 && RawSample(line, i, bitDepth) == ((trns[0] << 8) | trns[1]))
                    {
                        alpha = 0;
                    }
                    return new Color32(g, g, g, alpha);
                }
                case 2:
                {
                    byte alpha = 255;
                    if (trns != null && trns.Length >= 6 && RawSample(line, i, bitDepth) == ((trns[0] << 8) | trns[1])
                        && RawSample(line, i + 1, bitDepth) == ((trns[2] << 8) | trns[3]) && RawSample(line, i + 2, bitDepth) == ((trns[4] << 8) | trns[5]))
                    {
                        alpha = 0;
                    }
                    return new Color32((byte)Sample(line, i, bitDepth, true), (byte)Sample(line, i + 1, bitDepth, true), (byte)Sample(line, i + 2, bitDepth, true), alpha);
                }
                case 3:
                {
                    int index = Sample(line, x, bitDepth, false);
                    if (palette == null || index * 3 + 2 >= palette.Length)
                    {
                        return new Color32(0, 0, 0, 255);
                    }
                    byte alpha = trns != null && index < trns.Length ? trns[index] : (byte)255;
                    return new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alpha);
                }
                case 4:
                {
                    byte g = (byte)Sample(line, i, bitDepth, true);
                    return new Color32(g, g, g, (byte)Sample(line, i + 1, bitDepth, true));
                }
                default:
                    return new Color32((byte)Sample(line, i, bitDepth, true), (byte)Sample(line, i + 1, bitDepth, true), (byte)Sample(line, i + 2, bitDepth, true), (byte)Sample(line, i + 3, bitDepth, true));
            }
        }

        private static uint ReadUInt(byte[] data, int pos)
        {
            return ((uint)data[pos] << 24) | ((uint)data[pos + 1] << 16) | ((uint)data[pos + 2] << 8) | data[pos + 3];
        }

        private static void WriteUInt(byte[] data, int pos, uint value)
        {
            data[pos] = (byte)(value >> 24);
            data[pos + 1] = (byte)(value >> 16);
            data[pos + 2] = (byte)(value >> 8);
            data[pos + 3] = (byte)value;
        }

        private static void WriteChunk(Stream png, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteUInt(head, 0, (uint)body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            png.Write(head, 0, 8);
            png.Write(body, 0, body.Length);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(body, 0, body.Length, crc) ^ 0xFFFFFFFFu;
            byte[] tail = new byte[4];
            WriteUInt(tail, 0, crc);
            png.Write(tail, 0, 4);
        }

        internal static uint Crc(byte[] data, int offset, int count, uint crc)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
            {
                crc = s_CrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
