// Stand-in for the dongle vendor's .NET API: the flags of a dongle search.
namespace Guardant;

[Flags]
public enum GrdFM : uint
{
}
