/*
 * Unsafe struct of a class name, option table, version, log offsets and category. Its IntPtr
 * fields hold native function pointers, not typed delegates.
 */
using System;

namespace FFmpeg.AutoGen
{
	public unsafe struct AVClass
	{
		public sbyte* class_name;

		public IntPtr item_name;

		public AVOption* option;

		public int version;

		public int log_level_offset_offset;

		public int parent_log_context_offset;

		public IntPtr child_next;

		public IntPtr child_class_next;

		public AVClassCategory category;

		public IntPtr get_category;

		public IntPtr query_ranges;
	}
}
