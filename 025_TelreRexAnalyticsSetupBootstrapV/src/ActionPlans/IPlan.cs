using TelreRex.Analytics.SetupBootstrap.BundlePackages;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.ActionPlans
{
    /// <summary>
    /// The action that the engine will be asked to plan and apply, and what it means for each package.
    /// </summary>
    public interface IPlan
    {
        LaunchAction Action { get; }

        RequestState GetRequestedInstallState(IBundlePackage package);
    }
}
