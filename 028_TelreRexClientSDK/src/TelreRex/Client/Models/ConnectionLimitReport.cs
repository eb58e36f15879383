/*
 * Public failure report without overrides, so IsErrorPermanent stays false.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class ConnectionLimitReport : FailureReport
    {
    }
}
