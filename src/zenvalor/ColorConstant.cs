using UnityEngine;

namespace Zenvalor
{
    /// <summary>Colors written as 0xRRGGBB numbers.</summary>
    public static class ColorConstant
    {
        /// <summary>An opaque color from a number 0xRRGGBB.</summary>
        public static Color IntToColor(int rgb)
        {
            return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
        }
    }
}
