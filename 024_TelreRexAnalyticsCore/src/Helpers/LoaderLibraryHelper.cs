/*
 * Exposes each platform's native library calls through P/Invoke: kernel32 on Windows and libdl on
 * Linux. Each class carries its own SupportedOSPlatform mark, so the platform analyzer warns when
 * a call is made without a guard for that OS.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace TelreRex.Analytics.Core.Helpers;

[SupportedOSPlatform("windows")]
public static class LibraryLoaderHelperWindows
{
    /// <summary>
    /// SetLastError lets a caller read the Win32 error code through Marshal.GetLastWin32Error after
    /// a failed call.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool SetDllDirectory(string lpPathName);
    
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern IntPtr LoadLibraryEx( string lpFileName, IntPtr hReservedNull, uint dwFlags); 
    
    [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern bool FreeLibrary(IntPtr librayHandle);
}

[SupportedOSPlatform("linux")]
public static class LibraryLoaderHelperLinux
{
    /// <summary>
    /// RTLD_NOW: dlopen resolves every undefined symbol when the library opens, so a missing symbol
    /// makes the open fail instead of failing on first use.
    /// </summary>
    public const int RtldNow = 0x002;

    /// <summary>
    /// Returns IntPtr.Zero when the library cannot be opened, and flag defaults to RtldNow.
    /// </summary>
    [DllImport("libdl.so.2")]
    public static extern IntPtr dlopen(
        string fileName,
        int flag = RtldNow
    );
    
    [DllImport("libdl.so.2")]
    public static extern int dlclose(IntPtr handle);
}
