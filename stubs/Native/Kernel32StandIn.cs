// Stand-in for the Windows library "kernel32" (the GlobalMemoryStatus import of PersistChecker): the same call in managed code, from this process's memory figures.
using System;
using System.Runtime.InteropServices;

namespace NativeStandIns
{
    public static class Kernel32
    {
        /// <summary>Fills a MEMORYSTATUS record: its length, load, physical, page file and virtual sizes.</summary>
        public static void GlobalMemoryStatus(IntPtr meminfo)
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            long total = info.TotalAvailableMemoryBytes;
            long available = Math.Max(total - info.MemoryLoadBytes, 0L);
            Marshal.WriteInt32(meminfo, 0, 56);
            Marshal.WriteInt32(meminfo, 4, (int)(total > 0 ? info.MemoryLoadBytes * 100 / total : 0));
            long[] sizes = { total, available, total, available, total, available };
            for (int i = 0; i < sizes.Length; i++)
            {
                Marshal.WriteInt64(meminfo, 8 + i * 8, sizes[i]);
            }
        }
    }
}
