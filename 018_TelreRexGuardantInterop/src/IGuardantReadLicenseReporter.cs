using Guardant;
using TelreRex.Guardant.Domain;
using System;

namespace TelreRex.Guardant.Interop
{
    /// <summary>
    /// Receives what goes wrong while dongles are searched, opened, captured and their licences read.
    /// </summary>
    public interface IGuardantReadLicenseReporter : ILicenseSerializerReporter, IDisposable
    {
        void OsPlatformUnsupported();
        void CodeRunError(DongleId dongleId, Exception exception);
        void CodeRunError(DongleId dongleId, GrdE errorCode);
        void DongleReleaseError(DongleId dongleId, GrdE errorCode);
        void DongleCaptureError(DongleId dongleId, GrdE errorCode);
        void DongleReadLicenseBytesError(DongleId dongleId, GrdE errorCode);
        void UnsupportedEnumValue(int value);
        void SearchHandleIsInvalid();
        void Error(string operation, string message);
        void DongleNotFound(DongleId dongleId);
        void DongleCanNotBeOpened(DongleId dongleId);
        void DongleIsAlreadyInUse(DongleId dongleId);
        void DongleCaptureNotSupportedError(DongleId dongleId);
        void OpenDongleByIdError(DongleId dongleId, Exception exception);
        void DongleTypeNotSupported(DongleId dongleId, DongleNumber dongleType);
    }
}
