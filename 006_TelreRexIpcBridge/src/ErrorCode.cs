/*
 * Process exit codes: zero means success, and negative values say how a pipe command failed.
 */
namespace TelreRex.IpcBridge;

public enum ErrorCode
{
    Success = 0,

    Error = -1,

    Timeout = -10000,

    FailedToConnect = -10001,

    Unauthorized = -10002,

    ErrorInResponse = -10003
}
