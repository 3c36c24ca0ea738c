// Stands in for Unity's Random: a xorshift128 generator shared by the whole game, seeded once at start.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static readonly object Gate = new object();
		private static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks);
		}

		// Restarts the sequence: the same seed always gives the same numbers.
		public static void InitState(int seed)
		{
			lock (Gate)
			{
				s0 = (uint)seed;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		private static uint NextUInt()
		{
			lock (Gate)
			{
				uint t = s0 ^ (s0 << 11);
				s0 = s1;
				s1 = s2;
				s2 = s3;
				s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
				return s3;
			}
		}

		// A number from 0 to 1, both ends included.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
		}

		// A number from min to max, both ends included.
		public static float Range(float min, float max)
		{
			float t = value;
			return min * (1f - t) + max * t;
		}

		// A whole number from min up to but not including max. With max below min it runs
		// the other way: from min down to but not including max. Equal bounds give min.
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			long span = (long)max - min;
			uint r = NextUInt();
			if (span > 0) return (int)(min + r % span);
			return (int)(min - r % -span);
		}
	}
}
