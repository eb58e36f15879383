/*
 * Internal failure report with no overrides, so its error stays non-permanent.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    internal class NotRespondingReport : FailureReport
    {
    }
}
