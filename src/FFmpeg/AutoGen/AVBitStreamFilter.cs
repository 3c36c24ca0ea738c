/*
 * Unsafe struct holding a name pointer, two function pointers as IntPtr, and a link to the next
 * filter.
 */
using System;

namespace FFmpeg.AutoGen
{
	public unsafe struct AVBitStreamFilter
	{
		public sbyte* name;

		public int priv_data_size;

		public IntPtr filter;

		public IntPtr close;

		public AVBitStreamFilter* next;
	}
}
