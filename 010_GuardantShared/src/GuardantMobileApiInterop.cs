using Guardant;
using System;
using TelreRex.Guardant.Interop;

namespace GuardantShared;

/// <summary>
/// A dongle found through the Linux dongle library, and the code run on it.
/// </summary>
public sealed class GuardantMobileApiInterop
{
    private readonly int _devNo;

    private GuardantMobileApiInterop(int devNo, int dongleId)
    {
        _devNo = devNo;
        DongleId = dongleId;
    }

    public int DongleId { get; }

    /// <summary>
    /// Finds the dongle that carries the program's licences; false when there is none.
    /// </summary>
    public static bool TryFindDongle(int progNum, out GuardantMobileApiInterop interop)
    {
        var dongleId = 0;
        var devNo = LinuxInterop.grdFindDevno(ref dongleId, progNum);
        interop = devNo < 0 ? null : new GuardantMobileApiInterop(devNo, dongleId);
        return interop != null;
    }

    public GrdE CodeRun(ushort algorithmName, int readCode, IntPtr inBuffer, uint inBufferSize,
        IntPtr outBuffer, uint outBufferSize, out int codeRet)
    {
        return LinuxInterop.grdCodeRun(_devNo, algorithmName, readCode, inBuffer, inBufferSize, outBuffer,
            outBufferSize, out codeRet);
    }
}
