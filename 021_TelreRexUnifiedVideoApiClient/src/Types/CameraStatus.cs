/*
 * Two states a camera can report: working or lost signal.
 */
namespace TelreRex.UnifiedVideoApiClient.Types;

public enum CameraStatus
{
    Working,
    SignalLost
}
