// Stand-in for the Unity build of ZXing.Net: its BarcodeReader that decodes Unity pixels, over the ZXing.Net package's reader.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        /// <summary>Decodes a barcode from pixels of the given size, bottom row first as Unity stores them; null if none is found.</summary>
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            if (rawColor32 == null || rawColor32.Length < width * height || width <= 0 || height <= 0)
            {
                return null;
            }
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = rawColor32[y * width + x];
                    int i = (row + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            return Decode(new RGBLuminanceSource(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32));
        }
    }
}
