/*
 * Public failure report that adds nothing, so both of its flags are false.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class UnknownErrorReport : FailureReport
    {
    }
}
