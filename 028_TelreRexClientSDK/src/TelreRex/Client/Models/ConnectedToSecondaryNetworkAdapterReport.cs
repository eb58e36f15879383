/*
 * Internal failure report that overrides IsErrorPermanent so it always returns true.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    internal class ConnectedToSecondaryNetworkAdapterReport : FailureReport
    {
        public override bool IsErrorPermanent { get; } = true;
    }
}
