// Stand-in for WixToolset.Mba.Core: what the engine is asked to do with the bundle.
namespace WixToolset.Mba.Core
{
    public enum LaunchAction
    {
        Install,
        Modify,
        Repair,
        Uninstall,
        UnsafeUninstall
    }
}
