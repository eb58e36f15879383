/*
 * Internal failure report that keeps the base non-permanent IsErrorPermanent value.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    internal class UnavailableReport : FailureReport
    {
    }
}
