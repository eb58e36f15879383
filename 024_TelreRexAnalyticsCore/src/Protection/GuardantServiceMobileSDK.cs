/*
 * Wraps the Guardant mobile API. The constructor searches for a dongle once and keeps the interop
 * handle, or null if none was found. Later calls throw GuardantException(DongleNotFound) when the
 * handle is null. GetLicenseInfo runs code on the dongle with a read command and copies a
 * fixed-size block out through unmanaged buffers. PrintCode turns GrdE and DongleError codes into
 * English text.
 */
using System.Runtime.InteropServices;
using Guardant;

namespace TelreRex.Analytics.Core.Protection;

internal sealed class GuardantServiceMobileSDK
{
    private GuardantShared.GuardantMobileApiInterop interop;

    public GuardantServiceMobileSDK()
    {
        // On a failed search the handle is set to null explicitly, which is what the later null
        // checks rely on.
        if (!GuardantShared.GuardantMobileApiInterop.TryFindDongle(2, out interop))
            interop = null;

        // The search result is written to the console only, not to a logger.
        Console.WriteLine(interop != null ? "DONGLE FOUNDED" : "DONGLE NOT FOUNDED");
    }

    public uint GetDongleInfo()
    {
        if (interop == null)
            throw new GuardantException(GrdE.DongleNotFound);

        return (uint)interop.DongleId;
    }

    public byte[] GetLicenseInfo(uint u)
    {
        if (interop == null)
            throw new GuardantException(GrdE.DongleNotFound);

        // The same 600 is used both as the requested read length and as the size of the output
        // buffer, so the two always match.
        uint itemSize = 600;
        var itemOffset = 1;
        var userid = (ushort)1;

        // The read command is wrapped in InData and then marshalled, because CodeRun takes raw
        // pointers, not managed structs.
        var cmd = new GuardantShared.GrdReadCmd { Addr = 0x41e, DataLng = itemSize };
        var inData = new GuardantShared.InData { Cmd = cmd };

        // The unmanaged block is sized with Marshal.SizeOf so StructureToPtr fits exactly;
        // fDeleteOld is false because the memory is freshly allocated.
        var inSize = Marshal.SizeOf(inData);
        var inDataPtr = Marshal.AllocHGlobal(inSize);
        Marshal.StructureToPtr(inData, inDataPtr, false);

        var outDataPtr = Marshal.AllocHGlobal((int)itemSize);
        // CodeRun reports two things: the API status in result and the code's own return value in
        // returnVal.
        var result = interop.CodeRun(userid, itemOffset, inDataPtr, (uint)inSize, outDataPtr, itemSize,
            out var returnVal);
        // Data is returned only when both the API status is OK and the code's return value is
        // zero.
        if (result != GrdE.OK) throw new GuardantException(result);
        
        if (returnVal != 0)
        {
            throw new GuardantException(result);
        }

        // All 600 bytes are copied into the managed array, whatever the code wrote.
        var itemData = new byte[(int)itemSize];
        Marshal.Copy(outDataPtr, itemData, 0, (int)itemSize);
        return itemData;
    }

    /// <summary>
    /// The switch works on int so that GrdE and DongleError values can share one switch. A code not
    /// listed, for example 9999, yields "OTHER DONGLE ERROR 9999".
    /// </summary>
    public string PrintCode(GrdE errorCode)
    {
        switch ((int)errorCode)
        {
            case (int)GrdE.OK: return "No errors";
            case (int)GrdE.DongleNotFound: return "Dongle with specified search conditions not found";
            case (int)GrdE.AlgorithmNotFound: return "The hardware algorithm with this number has not been found in the dongle";
            case (int)GrdE.DongleNoMoreInst: return "No more dongles found";
            case (int)GrdE.IncorrectPassword: return "Invalid password";
            case (int)GrdE.AlgorithmNotImplemented: return "Specified service does not supported by the dongle";
            case (int)GrdE.IncorrectArgument: return "One or more arguments are invalid";
            case (int)GrdE.IncorrectGrdHandle: return "Invalid handle";
            case (int)GrdE.FileRead: return "Read file error";
            case (int)DongleError.GcVerific: return "Verification of loadable code failed";
            case (int)DongleError.GcTimeout: return "Loadable code time out";
            case (int)DongleError.GcFlashSizeErr: return "Flash memory size specified in item descriptor for loadable code is too small";
            case (int)DongleError.GcItemDtrSizeErr:
                return "TGrdLoadableCodeData structure exceeds space reserved for determinant in item descriptor";
            case (int)DongleError.GcBadRamArea: return "Incorrect RAM area specified in loadable code descriptor";
            case (int)DongleError.GcBadFlashArea: return "Incorrect FLASH memory area specified in loadable code descriptor";
            case (int)DongleError.GcMemoryOverlap: return "Allocation of intersecting FLASH memory areas for different loadable code modules";
            case (int)DongleError.GcTooLongBmapFile: return "BMAP file is too long";
            case (int)DongleError.GcZeroSizeImage: return "The loadable code has zero length";
            case (int)DongleError.GcFileCorruption: return "Data verification failed";
            case (int)DongleError.GcCodeEmulBadProtCode: return "Error in Guardant Code protocol";
            case (int)DongleError.GcOverbuffer:
                return "IO buffer size specified in loadable code is not enough for transmitting/receiving data";
            case (int)DongleError.GcVmBadTrans: return "Security violation in Guardant Code virtual environment";
            case (int)DongleError.GcOverbufferRam: return "IO buffer specified in loadable code exceeds the bounds of allowed RAM area";
            case (int)DongleError.GcOverbufferRom: return "Loadable code exceeds the bounds of allowed FLASH memory area";
            case (int)DongleError.GcMemoryOverlapRam:
                return "Allocation of intersecting RAM areas for different loadable code modules (Init operation is required)";
            case (int)DongleError.GcErrImgFileFormat: return "Incorrect GCEXE file format";
            case (int)DongleError.GcBadUserRamArea: return "Incorrect RAM area specified in loadable code for GcaCodeRun";
            case (int)DongleError.GcTooManyGcaRunNest: return "Too many nested calls of GcaCodeRun";
        }

        return $"OTHER DONGLE ERROR {(int)errorCode}";
    }
}
