/*
 * A chapter with an id, start and end counted in time_base units, and a metadata dictionary
 * pointer.
 */
namespace FFmpeg.AutoGen
{
	public unsafe struct AVChapter
	{
		public int id;

		public AVRational time_base;

		public long start;

		public long end;

		public AVDictionary* metadata;
	}
}
