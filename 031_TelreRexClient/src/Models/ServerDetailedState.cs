/*
 * Server connection states stored as a byte; zero is a user disconnect, and the last four values
 * are errors.
 */
namespace TelreRex.Client.Models
{
    public enum ServerDetailedState : byte
    {
        DisconnectedByUser = 0,
        Connecting,
        Connected,
        UnauthorizedAccessError,
        UnknownError,
        TimeoutError,
        LicenseError
    }
}
