// Stand-in for the Windows library "kernel32" (the GlobalMemoryStatus import of PersistChecker): the same call in managed code, from this process's memory figures.
using System;
using System.Reflection;

namespace NativeStandIns
{
    public static class Kernel32
    {
        /// <summary>Fills a MEMORY_INFO-shaped struct: its length, load and physical sizes from the runtime's view of memory.</summary>
        public static void GlobalMemoryStatus<T>(ref T meminfo) where T : struct
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            long total = info.TotalAvailableMemoryBytes;
            long available = Math.Max(total - info.MemoryLoadBytes, 0L);
            object boxed = meminfo;
            Set(boxed, "dwLength", System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)));
            Set(boxed, "dwMemoryLoad", total > 0 ? info.MemoryLoadBytes * 100 / total : 0);
            Set(boxed, "dwTotalPhys", total);
            Set(boxed, "dwAvailPhys", available);
            Set(boxed, "dwTotalVirtual", total);
            Set(boxed, "dwAvailVirtual", available);
            meminfo = (T)boxed;
        }

        private static void Set(object target, string name, long value)
        {
            FieldInfo field = target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(target, Convert.ChangeType(value, field.FieldType));
            }
        }
    }
}
