// Stand-in for the BestHTTP client plug-in's gzip stream helpers, handing on to System.IO.Compression.
using System.IO;

namespace BestHTTP.Decompression.Zlib
{
    public static class GZipStream
    {
        /// <summary>The bytes a gzip stream unpacks to.</summary>
        public static byte[] UncompressBuffer(byte[] compressed)
        {
            using (MemoryStream input = new MemoryStream(compressed))
            using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
