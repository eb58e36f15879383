// Stand-in for the dongle vendor's .NET API: the handle of a running dongle search.
namespace Guardant;

public readonly struct GrdFindHandle
{
	private readonly IntPtr _handle;
}
