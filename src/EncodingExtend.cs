/*
 * Encodes text into a new byte array with one extra trailing zero byte as terminator.
 */
using System.Text;

internal static class EncodingExtend
{
	public static byte[] GetBytesNullTerminated(this Encoding encoding, string text)
	{
		byte[] array = new byte[encoding.GetByteCount(text) + 1];
		encoding.GetBytes(text, 0, text.Length, array, 0);
		return array;
	}
}
