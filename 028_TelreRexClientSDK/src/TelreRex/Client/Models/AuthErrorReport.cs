using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// The server let the user in but not to this use (no permission); not permanent, since the
    /// permission may be given.
    /// </summary>
    internal class AuthErrorReport : FailureReport
    {
    }
}
