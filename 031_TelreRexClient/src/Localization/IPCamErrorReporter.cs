/*
 * Builds localized error lines for IP camera stream failures and writes each one to the app events
 * log as an error under the failing camera's marker. Every public reporter follows the same path.
 * It resolves a display name for the camera through the channels provider, translates the stream
 * kind into a localized label, formats the shared IPCamErrorMessage prefix with stream then
 * camera, and appends a failure-specific suffix. The suffixes take different arguments: some a
 * number of seconds or a frame size, the HTTP ones a translated status code, and several the
 * camera and stream names again.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client.Localization
{
  public class IPCamErrorReporter
  {
    public IPCamErrorReporter(IAppEventsLog appEventsLog, IChannelsProvider channelsProvider)
    {
      _appEventsLog    = appEventsLog ?? throw new System.ArgumentNullException(nameof(appEventsLog));
      _channelsProvider = channelsProvider ?? throw new System.ArgumentNullException(nameof(channelsProvider));
    }

    /// <summary>
    /// Prefers the channel's name and falls back to the marker's own text when no channel is found
    /// or its name is null or empty, so the message always identifies the camera somehow.
    /// </summary>
    private string GetCamName(Marker marker)
    {
      var result = _channelsProvider.FindAnyChannel(marker);
      // The property pattern fails both for a null lookup result and for a null Name, so this
      // single check covers both cases.
      if (result is {Name:string s} && string.IsNullOrEmpty(s) == false)
      {
        return result.Name;
      }
      return marker.ToString();
    }

    /// <summary>
    /// AudioOnly and MotionDetector get their own labels and DedicatedVideo gets the
    /// secondary-video label; SubStreamVideo and any other value get the primary-video label.
    /// </summary>
    private static string GetStreamName(CamStream sourceStream)
    {
      switch (sourceStream)
      {
        case CamStream.AudioOnly:
          return Global.Language.CamStream_Audio;
        case CamStream.MotionDetector:
          return Global.Language.CamStream_Detector;
        case CamStream.SubStreamVideo:
          return Global.Language.CamStream_PrimaryVideo;
        case CamStream.DedicatedVideo:
          return Global.Language.CamStream_SecondaryVideo;
        default:
          return Global.Language.CamStream_PrimaryVideo;
      }
    }

    /// <summary>
    /// A non-negative secs selects the template that shows the duration, so secs 5 formats the
    /// seconds template with 5. A negative value such as -1 appends the plain timeout text with no
    /// number.
    /// </summary>
    public void Timeout(Marker marker, int secs, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var message = string.Format(Global.Language.IPCamErrorMessage, stream, cam);
      message += secs >= 0
        ? string.Format(Global.Language.IPCamError_Timeout_Secs, secs)
        : Global.Language.IPCamError_Timeout;
      
      _appEventsLog.Error(marker, message);
    }

    /// <summary>
    /// Same rule as Timeout, where a negative secs means no duration is shown, but using the
    /// key-frame timeout texts.
    /// </summary>
    public void KeyFrameTimeout(Marker marker, int secs, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var message = string.Format(Global.Language.IPCamErrorMessage, stream, cam);
      message +=
          secs >= 0
              ? string.Format(Global.Language.IPCamError_IFrameTimeout_Secs,secs)
              : Global.Language.IPCamError_IFrameTimeout;
        
      _appEventsLog.Error(marker, message);
    }

    /// <summary>
    /// The frame size goes straight into the overflow template without any range check.
    /// </summary>
    public void BufferOverflow(Marker marker, int overflowArgsFrameSize, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var message = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_BufferOverflow, overflowArgsFrameSize);
      _appEventsLog.Error(marker, message);
    }

    /// <summary>
    /// The raw status code is first turned into localized text, so "404" shows its translation
    /// while an unlisted code is shown as given.
    /// </summary>
    public void HtmlResponse(Marker marker, string htmlCode, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var message = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          +string.Format(Global.Language.IPCamError_HtmlResponse,HtmErrorCodeToMessage(htmlCode));
      _appEventsLog.Error(marker, message);
    }

    /// <summary>
    /// Same as HtmlResponse, except the suffix uses the PTZ template.
    /// </summary>
    public void PtzHtmlResponse(Marker marker, string htmlCode, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var message = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_PtzHtmlResponse, HtmErrorCodeToMessage(htmlCode));
      _appEventsLog.Error(marker, message);
    }

    /// <summary>
    /// This overload formats a fixed unknown-error suffix with camera then stream, the reverse of
    /// the argument order used for the prefix.
    /// </summary>
    public void UnknownError(
        Marker marker,
        CamStream sourceStream,
        string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_Unknown, cam, stream);
      _appEventsLog.Error(marker, t);
    }

    /// <summary>
    /// Appends the caller's text verbatim after the prefix, with no template.
    /// </summary>
    public void UnknownError(
        Marker marker,
        CamStream sourceStream,
        string originalMessage,
        string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam) + originalMessage;
      _appEventsLog.Error(marker, t);
    }

    public void PtzError(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_Ptz, cam, stream);
      _appEventsLog.Error(marker, t);
    }

    public void SocketCreation(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_SocketCreation, cam, stream);
      _appEventsLog.Error(marker, t);
    }

    public void ConnectionFailed(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_ConnectionFailed, cam, stream);
      _appEventsLog.Error(marker, t);
    }

    public void HdrOverflow(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_HdrOverflow, cam, stream);
      _appEventsLog.Error(marker, t);
    }

    /// <summary>
    /// Both boundary-search failures append a fixed localized text that takes no arguments.
    /// </summary>
    public void FindBoundary_OutOfRange(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + Global.Language.IPCamError_FindBoundary_OutOfRange;
      _appEventsLog.Error(marker, t);
    }

    public void FindBoundary_NotFound(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + Global.Language.IPCamError_FindBoundary_NotFound;
      _appEventsLog.Error(marker, t);
    }

    public void ReadContentLenght_OutOfRange(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_ReadContentLenght_OutOfRange, cam, stream);
      _appEventsLog.Error(marker, t);
    }

    public void MediaTypeUnknown(Marker marker, CamStream sourceStream, string serverName)
    {
      var cam = GetCamName(marker);
      var stream = GetStreamName(sourceStream);
      var t = string.Format(Global.Language.IPCamErrorMessage, stream, cam)
          + string.Format(Global.Language.IPCamError_MediaTypeUnknown, cam, stream);
      _appEventsLog.Error(marker, t);
    }

    /// <summary>
    /// Maps the listed HTTP status codes, given as strings, to localized descriptions. Anything
    /// else, such as "306", "416" or non-numeric text, is returned unchanged, and a null code
    /// returns null through the default branch.
    /// </summary>
    public static string HtmErrorCodeToMessage(string errorCode)
    {
      switch (errorCode)
      {
        case "200": return Global.Language.Html_200;
        case "201": return Global.Language.Html_201;
        case "202": return Global.Language.Html_202;
        case "203": return Global.Language.Html_203;
        case "204": return Global.Language.Html_204;
        case "205": return Global.Language.Html_205;
        case "206": return Global.Language.Html_206;
        case "300": return Global.Language.Html_300;
        case "301": return Global.Language.Html_301;
        case "302": return Global.Language.Html_302;
        case "303": return Global.Language.Html_303;
        case "304": return Global.Language.Html_304;
        case "305": return Global.Language.Html_305;
        case "307": return Global.Language.Html_307;
        case "400": return Global.Language.Html_400;
        case "401": return Global.Language.Html_401;
        case "402": return Global.Language.Html_402;
        case "403": return Global.Language.Html_403;
        case "404": return Global.Language.Html_404;
        case "405": return Global.Language.Html_405;
        case "406": return Global.Language.Html_406;
        case "407": return Global.Language.Html_407;
        case "408": return Global.Language.Html_408;
        case "409": return Global.Language.Html_409;
        case "410": return Global.Language.Html_410;
        case "411": return Global.Language.Html_411;
        case "412": return Global.Language.Html_412;
        case "413": return Global.Language.Html_413;
        case "414": return Global.Language.Html_414;
        case "415": return Global.Language.Html_415;
        case "500": return Global.Language.Html_500;
        case "501": return Global.Language.Html_501;
        case "502": return Global.Language.Html_502;
        case "503": return Global.Language.Html_503;
        case "504": return Global.Language.Html_504;
        case "505": return Global.Language.Html_505;
        default: return errorCode;
      }
    }    
    
    /// <summary>
    /// Used only to look up camera names; the constructor null-checks both dependencies, so neither
    /// is null after construction.
    /// </summary>
    private readonly IChannelsProvider _channelsProvider;
    private readonly IAppEventsLog _appEventsLog;
  }
}
