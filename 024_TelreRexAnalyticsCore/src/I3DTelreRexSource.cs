/*
 * A source that reports whether it is 3D, with an event for changes to that flag.
 */
namespace TelreRex.Analytics.Core
{
    public interface I3DTelreRexSource
    {
        event EventHandler Is3DSourceChanged;
        bool Is3DSource { get; }
    }
}
