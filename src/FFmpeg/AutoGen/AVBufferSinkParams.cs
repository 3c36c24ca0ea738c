/*
 * Unsafe struct holding one pointer to AVPixelFormat values.
 */
namespace FFmpeg.AutoGen
{
	public unsafe struct AVBufferSinkParams
	{
		public AVPixelFormat* pixel_fmts;
	}
}
