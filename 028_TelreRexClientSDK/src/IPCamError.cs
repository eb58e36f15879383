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
    MediaTypeUnknown,
    // An HTML answer to a PTZ command.
    PtzHtmlResponse,
    // The client's camera-error observer (031) names them so.
    UnknownError = Unknown,
    PtzError = Ptz,
    FindBoundaryOutOfRange = FindBoundary_OutOfRange,
    FindBoundaryNotFound = FindBoundary_NotFound,
    ReadContentLengthOutOfRange = ReadContentLenght_OutOfRange
}
