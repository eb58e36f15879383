using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// The enterprise server that vouches for the user could not be reached; not permanent.
    /// </summary>
    internal class EnterpriseErrorReport : FailureReport
    {
    }
}
