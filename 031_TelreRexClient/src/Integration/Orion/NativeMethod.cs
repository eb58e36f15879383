using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TelreRex.Client.Integration.Orion
{
    /// <summary>
    /// The Windows mailslot functions (kernel32) that OrionMailSlot reads the partner server's
    /// messages with.
    /// </summary>
    internal static class NativeMethod
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeFileHandle CreateMailslot(string lpName, uint nMaxMessageSize, int lReadTimeout, IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMailslotInfo(SafeFileHandle hMailslot, out int lpMaxMessageSize, out int lpNextSize, out int lpMessageCount, out int lpReadTimeout);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ReadFile(SafeFileHandle handle, byte[] bytes, int numBytesToRead, out int numBytesRead, IntPtr overlapped);
    }
}
