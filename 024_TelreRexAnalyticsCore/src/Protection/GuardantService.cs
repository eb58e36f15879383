/*
 * Provides one process-wide access point to the dongle. It creates the mobile-SDK backend on Linux
 * and the classic backend on other systems, then forwards every call to whichever backend was
 * created.
 */
using Guardant;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace TelreRex.Analytics.Core.Protection;

internal sealed class GuardantService:IDisposable
{
    private static GuardantService _instance;
    public static GuardantService Instance => LazyInitializer.EnsureInitialized(ref _instance, () => new GuardantService());

    private readonly GuardantServiceClassic? _instanceClassic;
    private readonly GuardantServiceMobileSDK? _instanceMobileSdk;

    private GuardantService()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            _instanceMobileSdk = new GuardantServiceMobileSDK();
        }
        else
        {
            _instanceClassic = new GuardantServiceClassic();
        }
    }

    /// <summary>
    /// Only the classic backend is disposed; the mobile-SDK class does not implement IDisposable.
    /// </summary>
    public void Dispose()
    {
        _instanceClassic?.Dispose();
    }

    internal uint GetDongleInfo()
    {
        // On Linux the classic backend is null, so the ?? falls through to the mobile SDK.
        return _instanceClassic?.GetDongleInfo() ??  _instanceMobileSdk.GetDongleInfo();
    }

    internal byte[] GetLicenseInfo(uint arg) => _instanceClassic?.GetLicenseInfo(arg) ?? _instanceMobileSdk.GetLicenseInfo(arg);

    internal string PrintCode(GrdE errorCode) => _instanceClassic?.PrintCode(errorCode) ?? _instanceMobileSdk.PrintCode(errorCode);
}
