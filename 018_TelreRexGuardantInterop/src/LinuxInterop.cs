/*
 * Declares P/Invoke entry points into two native libraries, letting managed code find devices,
 * open them by device number, load and run code on them, and enumerate them through a find handle.
 * Every member is a static extern with default marshaling, so no results are checked and no state
 * is kept here. grdOpenByDevno returns an int, and the descriptor-based calls after it take an int
 * named dev_fd.
 */
using Guardant;
using TelreRex.Guardant.Domain;
using System;
using System.Runtime.InteropServices;

namespace TelreRex.Guardant.Interop
{
    internal static class LinuxInterop
    {
        /// <summary>
        /// Neither name has a prefix or extension, so on Linux the runtime's probing also tries
        /// variants such as libgrddomi0.so.
        /// </summary>
        public const string GrdDominationDll = "grddomi0";
        public const string GrdMobileSdkDll = "grdMobileSDK";


        [DllImport(GrdDominationDll)]
        public static extern int grdFindDevno(ref int dongleId, int progNum);
        [DllImport(GrdDominationDll)]
        public static extern int grdFindDevno2(ref int dongleId, int progNum, out GrdFindInfo2 findInfo);

        /// <summary>
        /// The buffers are raw IntPtr values, so callers must supply unmanaged or pinned memory
        /// that stays valid for the call, and nuint keeps sizes at native size_t width.
        /// </summary>
        [DllImport(GrdDominationDll)]
        public static extern GrdE grdCodeRun(int devNo, UInt16 algorithmName, int readCode, IntPtr inBuffer, nuint inBufferSize, IntPtr outBuffer, nuint outBufferSize, out int codeRet);
        [DllImport(GrdDominationDll)]
        public static extern GrdE grdCodeLoad(int devNo, UInt16 algorithmName, IntPtr buffer, nuint bufferSize);
        
        [DllImport(GrdDominationDll)]
        public static extern uint grdGetAPIVersionNumber();



        /// <summary>
        /// The GrdFindInfo arguments are passed by reference, with their sizes given separately, so
        /// native code works on the caller's structs in place.
        /// </summary>
        [DllImport(GrdMobileSdkDll)]
        public static extern GrdFindHandle grdFindFirst(GrdFM findFlags, ref GrdFindInfo findMode, nuint findModeSize, ref GrdFindInfo findInfo, nuint findInfoSize);
        [DllImport(GrdMobileSdkDll)]
        public static extern GrdE grdFindNext(GrdFindHandle handle, ref GrdFindInfo findInfo, nuint indInfoSize);
        [DllImport(GrdMobileSdkDll)]
        public static extern GrdE grdFindClose(GrdFindHandle handle);

        [DllImport(GrdDominationDll)]
        public static extern int grdOpenByDevno(int devno);

        [DllImport(GrdDominationDll)]
        public static extern void grdClose(int dev_fd);

        [DllImport(GrdDominationDll)]
        public static extern int tryCaptureDongle(int dev_fd);

        [DllImport(GrdDominationDll)]
        public static extern int releaseDongle(int dev_fd);

        [DllImport(GrdDominationDll)]
        public static extern GrdE grdCodeRunByFD(int devNo, int dev_fd, UInt16 algorithmName, int readCode, IntPtr inBuffer, nuint inBufferSize, IntPtr outBuffer, nuint outBufferSize, out int codeRet);
    }
}
