/*
 * Byte-backed lifecycle states of a background task; Created is zero and therefore the default.
 */
namespace TelreRex.Client.SDK.Services.BackgroundTaskService
{
    public enum BackgroundTaskState : byte
    {
        Created,
        Working,
        Canceled,
        Failed,
        SuccessEnded
    }
}
