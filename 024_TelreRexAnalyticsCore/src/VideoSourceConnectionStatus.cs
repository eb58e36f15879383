/*
 * Result of a video source connection check: success, or one specific kind of failure.
 */
namespace TelreRex.Analytics.Core;

public enum VideoSourceConnectionStatus
{
    Success,
    InvalidCredentials,
    HostUnreachable,
    ChannelNotFound,
    ChannelNotAccessible,
    UnsupportedScheme,
    UnknownError
}
