using TelreRex.Analytics.SetupBootstrap.Models;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.BundlePackages
{
    public static class BundlePackageExtensions
    {
        public static Package CreatePackageModel(this IBundlePackage package, RequestState requestedState)
        {
            return new Package(package.DisplayName, requestedState);
        }
    }
}
