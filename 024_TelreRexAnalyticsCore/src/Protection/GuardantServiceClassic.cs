using Guardant;

namespace TelreRex.Analytics.Core.Protection;

/// <summary>
/// The dongle through the vendor's classic driver, which exists on Windows only: off Windows it
/// finds no dongle. Error codes read as the mobile SDK reads them.
/// </summary>
internal sealed class GuardantServiceClassic : IDisposable
{
    public uint GetDongleInfo() => throw new GuardantException(GrdE.DongleNotFound);

    public byte[] GetLicenseInfo(uint dongleId) => throw new GuardantException(GrdE.DongleNotFound);

    public string PrintCode(GrdE errorCode) => $"OTHER DONGLE ERROR {(int)errorCode}";

    public void Dispose()
    {
    }
}
