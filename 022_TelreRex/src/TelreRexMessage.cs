/*
 * Root of all messages, which are passed as event arguments; none need confirmation unless a
 * subclass overrides this.
 */
namespace TelreRex
{
    internal abstract class TelreRexMessage : EventArgs
    {
        internal virtual bool ShouldBeConfirmed => false;
    }
}
