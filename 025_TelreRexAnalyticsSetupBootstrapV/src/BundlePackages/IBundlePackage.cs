using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.BundlePackages
{
    /// <summary>
    /// A package of the bundle as the engine detected it.
    /// </summary>
    public interface IBundlePackage
    {
        string DisplayName { get; }

        PackageState State { get; }
    }
}
