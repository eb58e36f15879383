/*
 * Turns a space-separated IP camera error report into typed event arguments.
 * IPCamErrorParser.TryParse first reads the address token, which is address and port with an
 * optional media type, into an IPCamErrorSource. It then reads the error keyword and picks an
 * IPCamErrorArgs subclass carrying any extra field, such as a timeout, frame size or response
 * code. Both steps consume tokens from the same StringTokenizer in order, so the address token
 * must come before the keyword.
 */
using TelreRex.Utils;

namespace TelreRex;

public class IPCamErrorSource
{
    public string Address { get; }

    /// <summary>
    /// -1 when the address token had no port part or it was not an integer.
    /// </summary>
    public int Port { get; }

    public CamStream Stream { get; }

    public IPCamErrorSource(string address, int port, CamStream stream)
    {
        Address = address;
        Port = port;
        Stream = stream;
    }
}

public class IPCamErrorArgs : EventArgs
{
    public IPCamErrorSource Source
    { get; }

    public IPCamError ErrorType
    { get; }

    public IPCamErrorArgs(IPCamErrorSource source, IPCamError errorType)
    {
        Source = source;
        ErrorType = errorType;
    }
}

public class IPCamUnknownErrorArgs : IPCamErrorArgs
{
    public string OriginalMessage
    { get; }

    public IPCamUnknownErrorArgs(IPCamErrorSource source, string originalMessage) : base(source, IPCamError.Unknown)
    {
        OriginalMessage = originalMessage;
    }
}

public class IPCamErrorTimeoutArgs : IPCamErrorArgs
{
    /// <summary>
    /// -1 when the value was absent or not an integer; the lowercase "timeout:" keyword always
    /// gives -1.
    /// </summary>
    public int TimeoutSec
    {
        get;
    }

    public IPCamErrorTimeoutArgs(IPCamErrorSource source, int timeoutSec) : base(source, IPCamError.Timeout)
    {
        TimeoutSec = timeoutSec;
    }
}

public class IPCamErrorIFrameTimeoutArgs : IPCamErrorArgs
{
    public int TimeoutSec
    {
        get;
    }

    /// <summary>
    /// ErrorType is IPCamError.Timeout here as well, so only the subclass type tells an I-frame
    /// timeout from a plain one.
    /// </summary>
    public IPCamErrorIFrameTimeoutArgs(IPCamErrorSource source, int timeoutSec) : base(source, IPCamError.Timeout)
    {
        TimeoutSec = timeoutSec;
    }
}

public class IPCamErrorBufferOverflowArgs : IPCamErrorArgs
{
    /// <summary>
    /// -1 when the size token was missing or not an integer.
    /// </summary>
    public int FrameSize
    {
        get;
    }

    public IPCamErrorBufferOverflowArgs(IPCamErrorSource source, int frameSize) : base(source, IPCamError.BufferOverflow)
    {
        FrameSize = frameSize;
    }
}

public class IPCamHtmlResponseErrorArgs : IPCamErrorArgs
{
    public string HtmlCode { get; }

    /// <summary>
    /// Also used for PTZ errors, with errorType set to IPCamError.Ptz and the PTZ code in HtmlCode.
    /// </summary>
    public IPCamHtmlResponseErrorArgs(IPCamErrorSource source, IPCamError errorType, string htmlCode) : base(source, errorType)
    {
        HtmlCode = htmlCode;
    }
}

public class IPCamRtspResponseErrorArgs : IPCamErrorArgs
{
    public string RtspCode { get; }

    public IPCamRtspResponseErrorArgs(IPCamErrorSource source, string rtspCode) : base(source, IPCamError.RtspResponse)
    {
        RtspCode = rtspCode;
    }
}

public class IPCamAddressChangeErrorArgs : IPCamErrorArgs
{
    /// <summary>
    /// Both values stay empty strings when the matching key never appears.
    /// </summary>
    public string Stage { get; }

    public string FailCode { get; }

    public IPCamAddressChangeErrorArgs(IPCamErrorSource source, string stage, string failCode) : base(source, IPCamError.IpAddressChangeError)
    {
        Stage = stage;
        FailCode = failCode;
    }
}

internal static class IPCamErrorParser
{
    /// <summary>
    /// Returns false when the address step fails or no keyword follows the address; otherwise args
    /// is always set. isPtz wins over isSubstream when choosing the stream.
    /// </summary>
    public static bool TryParse(StringTokenizer tokenizer, bool isSubstream, bool isPtz, out IPCamErrorArgs args)
    {
        if (!ParseAddressAndSubstreamMediaType(tokenizer, out var source, isSubstream, isPtz))
        {
            args = null;
            return false;
        }

        return TryParseIPCamError(tokenizer, source, out args);
    }

    private static bool TryParseIPCamError(StringTokenizer tokenizer, IPCamErrorSource source, out IPCamErrorArgs args)
    {
        var cmd = tokenizer.GetTokenOrReminder(' ');
        // An empty keyword means nothing followed the address, so the whole report is rejected.
        if (string.IsNullOrEmpty(cmd))
        {
            args = null;
            return false;
        }

        switch (cmd)
        {
            // This form carries no number, so the timeout is recorded as -1.
            case "timeout:":
                args = new IPCamErrorTimeoutArgs(source, -1);
                break;

            case "TimeOut":
            {
                cmd = tokenizer.GetTokenOrReminder(' ');
                // A missing or non-numeric value falls back to -1 instead of failing the parse.
                // Example: "TimeOut 10" gives TimeoutSec 10, "TimeOut abc" gives -1.
                if (string.IsNullOrEmpty(cmd) || !int.TryParse(cmd, out var timeoutSec))
                    timeoutSec = -1;
                args = new IPCamErrorTimeoutArgs(source, timeoutSec);
                break;
            }

            case "IFrameTimeOut":
            {
                cmd = tokenizer.GetTokenOrReminder(' ');
                if (string.IsNullOrEmpty(cmd) || !int.TryParse(cmd, out var timeoutSec))
                    timeoutSec = -1;
                args = new IPCamErrorIFrameTimeoutArgs(source, timeoutSec);
                break;
            }

            case "JPG_Length_out_of_range":
            {
                cmd = tokenizer.GetTokenOrReminder(' ');
                if (string.IsNullOrEmpty(cmd) || !int.TryParse(cmd, out var frameSize))
                    frameSize = -1;
                args = new IPCamErrorBufferOverflowArgs(source, frameSize);
                break;
            }

            case "HTML_RESPONSE_ERROR":
                args = new IPCamHtmlResponseErrorArgs(source, IPCamError.HtmlResponse, tokenizer.GetTokenOrReminder(' '));
                break;

            case "RTSP_RESPONSE_ERROR":
                args = new IPCamRtspResponseErrorArgs(source, tokenizer.GetTokenOrReminder(' '));
                break;

            case "PTZ":
                // The two tokens after the keyword are skipped, and the third becomes the code.
                tokenizer.TryGetToken(' ');
                tokenizer.TryGetToken(' ');
                args = new IPCamHtmlResponseErrorArgs(source, IPCamError.Ptz, tokenizer.GetTokenOrReminder(' '));
                break;

            case "Socket_creation":
                args = new IPCamErrorArgs(source, IPCamError.SocketCreation);
                break;

            case "Connection_failed":
                args = new IPCamErrorArgs(source, IPCamError.ConnectionFailed);
                break;

            case "HDR_overflow":
                args = new IPCamErrorArgs(source, IPCamError.HdrOverflow);
                break;

            case "FIND_BOUNDARY_out_of_range":
                args = new IPCamErrorArgs(source, IPCamError.FindBoundary_OutOfRange);
                break;

            case "FIND_BOUNDARY_not_found":
                args = new IPCamErrorArgs(source, IPCamError.FindBoundary_NotFound);
                break;

            case "READ_CONTENT_LENGTH_out_of_range":
                args = new IPCamErrorArgs(source, IPCamError.ReadContentLenght_OutOfRange);
                break;
            
            case "media_type_unknown":
                args = new IPCamErrorArgs(source, IPCamError.MediaTypeUnknown);
                break;
            
            case "IPADDRCHANGE":
            {
                // Reads key/value pairs until tokens run out; an unknown key advances only one
                // token, and a repeated key keeps its last value. Example: "stage 2 fail 7" gives
                // Stage "2" and FailCode "7".
                string stage = string.Empty, fail = string.Empty;
                cmd = tokenizer.GetTokenOrReminder(' ');
                while (!string.IsNullOrEmpty(cmd))
                {
                    switch (cmd)
                    {
                        case "stage": stage = tokenizer.GetTokenOrReminder(' '); break;
                        case "fail": fail = tokenizer.GetTokenOrReminder(' '); break;
                    }
                    cmd = tokenizer.GetTokenOrReminder(' ');
                }

                args = new IPCamAddressChangeErrorArgs(source, stage, fail);
                break;
            }

            default:
                // Keeps the keyword plus the rest of the text, so an unrecognised error still
                // reaches the handler intact.
                args = new IPCamUnknownErrorArgs(source, cmd + " " + tokenizer.GetReminder());
                break;
        }

        return true;
    }

    private static bool ParseAddressAndSubstreamMediaType(StringTokenizer tokenizer, out IPCamErrorSource source, bool isSubstream, bool isPtz)
    {
        var parts = tokenizer.GetTokenOrReminder(' ').Split(':');
        if (parts.Length < 1)
        {
            source = null;
            return false;
        }

        string address = parts[0];

        // The address is kept even when the port is absent or non-numeric; the port then becomes
        // -1.
        if (parts.Length < 2 || !int.TryParse(parts[1], out var portNumber))
            portNumber = -1;

        var camStream = CamStream.PrimaryVideo;
        if (isPtz)
        {
            camStream = CamStream.Detector;
        }
        else if (isSubstream)
        {
            camStream = CamStream.SecondaryVideo;
            // The media type is read only for substreams. 5 selects Audio; 10, any other number, a
            // missing part and a non-numeric part all leave SecondaryVideo.
            if (parts.Length > 2 && int.TryParse(parts[2], out var mediaType))
            {
                switch (mediaType)
                {
                    case 5: camStream = CamStream.Audio; break;
                    case 10: camStream = CamStream.SecondaryVideo; break;
                }
            }
        }

        source = new IPCamErrorSource(address, portNumber, camStream);

        return true;
    }
}
