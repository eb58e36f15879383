using TelreRex.Analytics.SetupBootstrap.BundlePackages;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.ActionPlans
{
    /// <summary>
    /// Removing takes every package away, repairing repairs each, installing and modifying leave
    /// each one present.
    /// </summary>
    public class ActionPlan : IPlan
    {
        public ActionPlan(LaunchAction action)
        {
            Action = action;
        }

        public LaunchAction Action { get; }

        public RequestState GetRequestedInstallState(IBundlePackage package)
        {
            return Action switch
            {
                LaunchAction.Uninstall or LaunchAction.UnsafeUninstall => RequestState.Absent,
                LaunchAction.Repair => RequestState.Repair,
                _ => RequestState.Present
            };
        }
    }
}
