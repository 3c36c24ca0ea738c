/*
 * Unsafe struct holding a buffer pointer, a data pointer and an int size.
 */
namespace FFmpeg.AutoGen
{
	public unsafe struct AVBufferRef
	{
		public AVBuffer* buffer;

		public sbyte* data;

		public int size;
	}
}
