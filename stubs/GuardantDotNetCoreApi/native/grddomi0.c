/* Stand-in for the dongle's native library grddomi0 (a device that can't be had here): the calls
   that TelreRex.Guardant.Interop's LinuxInterop makes through GuardantShared. No dongle is ever
   attached, so every search finds none. */

/* GrdE.DongleNotFound in the stand-in API */
#define GRD_E_DONGLE_NOT_FOUND 1

/* Returns the device number of the dongle for the program, or -1 when there is none. */
int grdFindDevno(int *dongleId, int progNum)
{
    (void)progNum;
    *dongleId = 0;
    return -1;
}

int grdCodeRun(int devNo, unsigned short algorithmName, int readCode, void *inBuffer, unsigned long inBufferSize,
               void *outBuffer, unsigned long outBufferSize, int *codeRet)
{
    (void)devNo; (void)algorithmName; (void)readCode; (void)inBuffer; (void)inBufferSize;
    (void)outBuffer; (void)outBufferSize;
    *codeRet = -1;
    return GRD_E_DONGLE_NOT_FOUND;
}
