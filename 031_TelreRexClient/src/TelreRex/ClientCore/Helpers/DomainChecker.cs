/*
 * Asks Windows, through Netapi32, whether the local machine is joined to a domain; workgroup,
 * unjoined and unknown states all count as not in a domain.
 */
using System.Runtime.InteropServices;

namespace TelreRex.ClientCore.Helpers;

public static class DomainChecker
{
    private static class Win32
    {
        public const int ErrorSuccess = 0;
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetGetJoinInformation(
            string server,
            out IntPtr domain,
            out NetJoinStatus status);

        [DllImport("Netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr Buffer);

        public enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            NetSetupUnjoined,
            NetSetupWorkgroupName,
            NetSetupDomainName
        }
    }

    public static bool IsInDomain()
    {
        // A null server name queries the local computer.
        int result = Win32.NetGetJoinInformation(null, out IntPtr domainPtr, out var status);

        // The buffer is freed before the result is checked, so it is released even when the call
        // fails.
        if (domainPtr != IntPtr.Zero)
        {
            Win32.NetApiBufferFree(domainPtr);
        }

        // A failed call is reported as not in a domain.
        if (result != Win32.ErrorSuccess)
        {
            return false;
        }

        return status == Win32.NetJoinStatus.NetSetupDomainName;
    }
}
