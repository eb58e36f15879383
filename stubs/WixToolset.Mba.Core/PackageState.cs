// Stand-in for WixToolset.Mba.Core: whether the engine found a package of the bundle installed.
namespace WixToolset.Mba.Core
{
    public enum PackageState
    {
        Absent,
        Present
    }
}
