/*
 * Plain struct of four int bitrate and buffer-size fields plus a ulong vbv_delay.
 */
namespace FFmpeg.AutoGen
{
	public struct AVCPBProperties
	{
		public int max_bitrate;

		public int min_bitrate;

		public int avg_bitrate;

		public int buffer_size;

		public ulong vbv_delay;
	}
}
