using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.BundlePackages
{
    public class BundlePackage : IBundlePackage
    {
        public BundlePackage(string displayName, PackageState state)
        {
            DisplayName = displayName;
            State = state;
        }

        public string DisplayName { get; }

        public PackageState State { get; }
    }
}
