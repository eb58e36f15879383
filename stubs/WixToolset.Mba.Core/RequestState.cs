// Stand-in for WixToolset.Mba.Core: what a plan asks the engine to do with one package.
namespace WixToolset.Mba.Core
{
    public enum RequestState
    {
        Absent,
        Present,
        Repair
    }
}
