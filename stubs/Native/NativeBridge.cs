// Stand-in for the native libraries' loading: hooks stubs/Native/native.c (libwindowsProject.so,
// libkernel32.so, libCyCrypt.so, built beside the game) to the managed stand-ins when the game's assembly loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeStandIns
{
    internal static unsafe class NativeBridge
    {
        private static readonly Dictionary<string, IntPtr> s_Libraries = new Dictionary<string, IntPtr>();

        [ModuleInitializer]
        internal static void Hook()
        {
            foreach (string name in new[] { "windowsProject", "kernel32", "CyCrypt" })
            {
                string path = Path.Combine(AppContext.BaseDirectory, "lib" + name + ".so");
                IntPtr library;
                if (!File.Exists(path) || !NativeLibrary.TryLoad(path, out library))
                {
                    continue;
                }
                s_Libraries[name] = library;
                Register(library);
            }
            NativeLibrary.SetDllImportResolver(typeof(NativeBridge).Assembly, Resolve);
        }

        private static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? searchPath)
        {
            IntPtr library;
            return s_Libraries.TryGetValue(name, out library) ? library : IntPtr.Zero;
        }

        private static void Register(IntPtr library)
        {
            delegate* unmanaged<int, IntPtr, void> register = (delegate* unmanaged<int, IntPtr, void>)NativeLibrary.GetExport(library, "StandIn_Register");
            IntPtr[] calls =
            {
                (IntPtr)(delegate* unmanaged<int>)&ImportDll,
                (IntPtr)(delegate* unmanaged<IntPtr, void>)&SetCallback,
                (IntPtr)(delegate* unmanaged<IntPtr, void>)&SetUniSDKCallback,
                (IntPtr)(delegate* unmanaged<void>)&Init,
                (IntPtr)(delegate* unmanaged<IntPtr, void>)&SetCmdLine,
                (IntPtr)(delegate* unmanaged<float, void>)&RunLoop,
                (IntPtr)(delegate* unmanaged<void>)&Login,
                (IntPtr)(delegate* unmanaged<int>)&HasLogin,
                (IntPtr)(delegate* unmanaged<void>)&Logout,
                (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, IntPtr>)&GetPropStr,
                (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, void>)&SetPropStr,
                (IntPtr)(delegate* unmanaged<IntPtr, int, int>)&GetPropInt,
                (IntPtr)(delegate* unmanaged<IntPtr, int, void>)&SetPropInt,
                (IntPtr)(delegate* unmanaged<IntPtr>)&GetAppChannel,
                (IntPtr)(delegate* unmanaged<IntPtr>)&GetChannel,
                (IntPtr)(delegate* unmanaged<IntPtr>)&GetUdid,
                (IntPtr)(delegate* unmanaged<IntPtr, IntPtr>)&GetSDKVersion,
                (IntPtr)(delegate* unmanaged<IntPtr, IntPtr>)&GetPayChannelByPid,
                (IntPtr)(delegate* unmanaged<IntPtr>)&GetPlatform,
                (IntPtr)(delegate* unmanaged<IntPtr, void>)&NtCheckOrder,
                (IntPtr)(delegate* unmanaged<IntPtr, int>)&DRPFWin,
                (IntPtr)(delegate* unmanaged<void>)&NtGameLoginSuccess,
                (IntPtr)(delegate* unmanaged<IntPtr, void>)&GlobalMemoryStatus,
                (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, IntPtr>)&EncodePost,
                (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, IntPtr>)&DecodePost,
                (IntPtr)(delegate* unmanaged<void>)&DestoryText,
                (IntPtr)(delegate* unmanaged<void>)&DestoryText,
            };
            for (int i = 0; i < calls.Length; i++)
            {
                register(i, calls[i]);
            }
        }

        private static string Utf8(IntPtr text)
        {
            return Marshal.PtrToStringUTF8(text);
        }

        /// <summary>Calls the game's log callback (a wide string, as its delegate declares).</summary>
        internal static void CallLogCallback(IntPtr callback, string message)
        {
            IntPtr text = Marshal.StringToHGlobalUni(message);
            try
            {
                ((delegate* unmanaged<IntPtr, void>)callback)(text);
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }

        /// <summary>Calls the game's SDK callback with the code, the callback type and its data.</summary>
        internal static void CallSdkCallback(IntPtr callback, int code, string callbackType, string data)
        {
            IntPtr type = Marshal.StringToCoTaskMemUTF8(callbackType);
            IntPtr json = Marshal.StringToCoTaskMemUTF8(data);
            try
            {
                ((delegate* unmanaged<int, IntPtr, IntPtr, void>)callback)(code, type, json);
            }
            finally
            {
                Marshal.FreeCoTaskMem(type);
                Marshal.FreeCoTaskMem(json);
            }
        }

        [UnmanagedCallersOnly] private static int ImportDll() { return WindowsProject.ImportDll() ? 1 : 0; }
        [UnmanagedCallersOnly] private static void SetCallback(IntPtr callback) { WindowsProject.SetCallback(callback); }
        [UnmanagedCallersOnly] private static void SetUniSDKCallback(IntPtr callback) { WindowsProject.SetUniSDKCallback(callback); }
        [UnmanagedCallersOnly] private static void Init() { WindowsProject.Init(); }
        [UnmanagedCallersOnly] private static void SetCmdLine(IntPtr cmdLine) { WindowsProject.SetCmdLine(Utf8(cmdLine)); }
        [UnmanagedCallersOnly] private static void RunLoop(float deltaTime) { WindowsProject.RunLoop(deltaTime); }
        [UnmanagedCallersOnly] private static void Login() { WindowsProject.Login(); }
        [UnmanagedCallersOnly] private static int HasLogin() { return WindowsProject.HasLogin() ? 1 : 0; }
        [UnmanagedCallersOnly] private static void Logout() { WindowsProject.Logout(); }
        [UnmanagedCallersOnly] private static IntPtr GetPropStr(IntPtr prop, IntPtr defaultVal) { return WindowsProject.GetPropStr(Utf8(prop), Utf8(defaultVal)); }
        [UnmanagedCallersOnly] private static void SetPropStr(IntPtr prop, IntPtr val) { WindowsProject.SetPropStr(Utf8(prop), Utf8(val)); }
        [UnmanagedCallersOnly] private static int GetPropInt(IntPtr prop, int defaultVal) { return WindowsProject.GetPropInt(Utf8(prop), defaultVal); }
        [UnmanagedCallersOnly] private static void SetPropInt(IntPtr prop, int val) { WindowsProject.SetPropInt(Utf8(prop), val); }
        [UnmanagedCallersOnly] private static IntPtr GetAppChannel() { return WindowsProject.GetAppChannel(); }
        [UnmanagedCallersOnly] private static IntPtr GetChannel() { return WindowsProject.GetChannel(); }
        [UnmanagedCallersOnly] private static IntPtr GetUdid() { return WindowsProject.GetUdid(); }
        [UnmanagedCallersOnly] private static IntPtr GetSDKVersion(IntPtr channel) { return WindowsProject.GetSDKVersion(Utf8(channel)); }
        [UnmanagedCallersOnly] private static IntPtr GetPayChannelByPid(IntPtr pid) { return WindowsProject.GetPayChannelByPid(Utf8(pid)); }
        [UnmanagedCallersOnly] private static IntPtr GetPlatform() { return WindowsProject.GetPlatform(); }
        [UnmanagedCallersOnly] private static void NtCheckOrder(IntPtr pid) { WindowsProject.NtCheckOrder(Utf8(pid)); }
        [UnmanagedCallersOnly] private static int DRPFWin(IntPtr strJson) { return WindowsProject.DRPFWin(Utf8(strJson)); }
        [UnmanagedCallersOnly] private static void NtGameLoginSuccess() { WindowsProject.NtGameLoginSuccess(); }
        [UnmanagedCallersOnly] private static void GlobalMemoryStatus(IntPtr meminfo) { Kernel32.GlobalMemoryStatus(meminfo); }
        [UnmanagedCallersOnly] private static IntPtr EncodePost(IntPtr input, IntPtr opt) { return Marshal.StringToCoTaskMemUTF8(CyCrypt.EncodePost(Utf8(input), Utf8(opt))); }
        [UnmanagedCallersOnly] private static IntPtr DecodePost(IntPtr input, IntPtr opt) { return Marshal.StringToCoTaskMemUTF8(CyCrypt.DecodePost(Utf8(input), Utf8(opt))); }
        [UnmanagedCallersOnly] private static void DestoryText() { }
    }
}
