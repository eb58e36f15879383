namespace TelreRex.Client.SDK;

/// <summary>
/// Failure kinds for an IP camera stream; names keep their existing spelling.
/// </summary>
public enum IPCamError
{
    Unknown,
    Timeout,
    BufferOverflow,
    HtmlResponse,
    Ptz,
    SocketCreation,
    ConnectionFailed,
    HdrOverflow,
    FindBoundary_OutOfRange,
    FindBoundary_NotFound,
    ReadContentLenght_OutOfRange,
    MediaTypeUnknown
}
