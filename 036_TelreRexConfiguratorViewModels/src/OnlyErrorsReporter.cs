/*
 * Turns camera and channel state reports into localized text and hands every message to a callback
 * supplied by the caller. Most IP camera errors share one shape: the stream name from
 * GetStreamName is formatted into a common prefix, and a detail text is appended. HTTP and RTSP
 * status codes are translated by the two code mappers. Signal-loss reports are paired by a flag,
 * so a restore is announced only after a loss. Channel enabled and disabled reports do nothing
 * here and are virtual so that a subclass can announce them.
 */
using System;
using TelreRex.Configurator.SDK;
using static TelreRex.Configurator.SDK.Models.Channels.VideoChannelStateObserver;

namespace TelreRex.Configurator.ViewModels
{
    public class OnlyErrorsReporter : IReporter
    {
        /// <summary>
        /// Protected so subclasses send their messages through the same callback. It is stored as
        /// given, with no null check.
        /// </summary>
        protected readonly Action<string> AddMessage;
        /// <summary>
        /// Set by a loss and cleared by the first restore after it. Repeated restores therefore
        /// produce one message, and a restore with no prior loss produces none.
        /// </summary>
        private bool _hasSignalLostBeenInvoked;

        public OnlyErrorsReporter(Action<string> addMessage)
        {
            AddMessage = addMessage;
        }

        /// <summary>
        /// Every loss adds a message, even when an earlier loss was never followed by a restore.
        /// </summary>
        public void ReportSignalLost()
        {
            _hasSignalLostBeenInvoked = true;
            AddMessage("Сигнал потерян");
        }

        public void ReportSignalRestored()
        {
            if (_hasSignalLostBeenInvoked)
            {
                AddMessage("Сигнал восстановлен");
                _hasSignalLostBeenInvoked = false;
            }
        }

        /// <summary>
        /// No-op here; FrameRenderingReporter overrides it.
        /// </summary>
        public virtual void ReportChannelEnabled()
        {
        }

        public virtual void ReportChannelDisabled()
        {
        }

        public void ReportIFrameTimeout(int secs, IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream);
            // A non-negative seconds value selects the I-frame text, formatted with that number. A
            // negative value falls back to the generic timeout text with no number.
            message += (secs >= 0) ?
                string.Format(Localization.IPCamError_IFrameTimeout_Secs, secs) :
                Localization.IPCamError_Timeout;

            AddMessage(message);
        }

        /// <summary>
        /// Same shape as the I-frame case but with the plain timeout text. For example, secs 5 on
        /// the secondary stream gives the prefix formatted with the secondary stream name, followed
        /// by the timeout text formatted with 5.
        /// </summary>
        public void ReportTimeout(int secs, IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream);
            message += (secs >= 0) ?
                string.Format(Localization.IPCamError_Timeout_Secs, secs) :
                Localization.IPCamError_Timeout;

            AddMessage(message);
        }

        /// <summary>
        /// The frame size is formatted into the overflow text as given.
        /// </summary>
        public void ReportBufferOverflow(int frameSize, IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                string.Format(Localization.IPCamError_BufferOverflow, frameSize);

            AddMessage(message);
        }

        /// <summary>
        /// The HTTP status code is first turned into readable text; codes without a mapping are
        /// inserted verbatim.
        /// </summary>
        public void ReportHtmlResponseError(string htmlCode, IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                string.Format(Localization.IPCamError_HtmlResponse, HtmErrorCodeToMessage(htmlCode));

            AddMessage(message);
        }

        public void ReportRtspResponseError(string rtspCode, IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                string.Format(Localization.IPCamError_RtspResponse, RtspErrorCodeToMessage(rtspCode));

            AddMessage(message);
        }

        /// <summary>
        /// Uses the same HTTP code mapping as ReportHtmlResponseError but appends a PTZ-specific
        /// detail text.
        /// </summary>
        public void ReportPtzError(string htmlCode, IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                string.Format(Localization.IPCamError_PtzHtmlResponse, HtmErrorCodeToMessage(htmlCode));

            AddMessage(message);
        }

        /// <summary>
        /// The reports from here on follow the same prefix-plus-fixed-text pattern, with no
        /// arguments in the detail.
        /// </summary>
        public void ReportSocketCreationError(IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                             Localization.IPCamError_SocketCreation;

            AddMessage(message);
        }

        public void ReportConnectionFailed(IPCamErrorSource source)
        {
            // Detector failures are reported with the bare connection-failed text and no stream
            // prefix; every other stream gets the prefix.
            if (source.Stream == CamStream.Detector)
            {
                AddMessage(Localization.IPCamError_ConnectionFailed);
                return;
            }
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                             Localization.IPCamError_ConnectionFailed;
            AddMessage(message);
        }

        public void ReportHdrOverflow(IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                             Localization.IPCamError_HdrOverflow;

            AddMessage(message);
        }

        public void ReportFindBoundaryOutOfRange(IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                             Localization.IPCamError_FindBoundary_OutOfRange;

            AddMessage(message);
        }

        public void ReportFindBoundaryNotFound(IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                             Localization.IPCamError_FindBoundary_NotFound;

            AddMessage(message);
        }

        public void ReportReadContentLengthOutOfRange(IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                             Localization.IPCamError_ReadContentLenght_OutOfRange;

            AddMessage(message);
        }

        public void ReportMediaTypeUnknown(IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.Format(Localization.IPCamErrorMessage, camStream) +
                             Localization.IPCamError_MediaTypeUnknown;

            AddMessage(message);
        }

        /// <summary>
        /// A null or empty original message is replaced by the generic unknown-error text.
        /// Otherwise the camera's own message is appended after the prefix.
        /// </summary>
        public void ReportUnknownError(string originalMessage, IPCamErrorSource source)
        {
            string camStream = GetStreamName(source.Stream);
            string message = string.IsNullOrEmpty(originalMessage) ?
                Localization.IPCamError_Unknown :
                originalMessage;
            string errorMessage = string.Format(Localization.IPCamErrorMessage, camStream) + message;
            AddMessage(errorMessage);
        }

        /// <summary>
        /// Any stream value outside the four named ones is labelled as the primary video stream.
        /// </summary>
        private static string GetStreamName(CamStream sourceStream)
        {
            return sourceStream switch
            {
                CamStream.Audio => Localization.CamStream_Audio,
                CamStream.Detector => Localization.CamStream_Detector,
                CamStream.PrimaryVideo => Localization.CamStream_PrimaryVideo,
                CamStream.SecondaryVideo => Localization.CamStream_SecondaryVideo,
                _ => Localization.CamStream_PrimaryVideo
            };
        }

        /// <summary>
        /// Maps a status code given as a string to its localized description. Codes without a case,
        /// such as "306" or "416", come back unchanged and null comes back as null, so callers may
        /// receive the raw code.
        /// </summary>
        public static string HtmErrorCodeToMessage(string errorCode)
        {
            switch (errorCode)
            {
                case "200":
                    return Localization.Html_200;
                case "201":
                    return Localization.Html_201;
                case "202":
                    return Localization.Html_202;
                case "203":
                    return Localization.Html_203;
                case "204":
                    return Localization.Html_204;
                case "205":
                    return Localization.Html_205;
                case "206":
                    return Localization.Html_206;
                case "300":
                    return Localization.Html_300;
                case "301":
                    return Localization.Html_301;
                case "302":
                    return Localization.Html_302;
                case "303":
                    return Localization.Html_303;
                case "304":
                    return Localization.Html_304;
                case "305":
                    return Localization.Html_305;
                case "307":
                    return Localization.Html_307;
                case "400":
                    return Localization.Html_400;
                case "401":
                    return Localization.Html_401;
                case "402":
                    return Localization.Html_402;
                case "403":
                    return Localization.Html_403;
                case "404":
                    return Localization.Html_404;
                case "405":
                    return Localization.Html_405;
                case "406":
                    return Localization.Html_406;
                case "407":
                    return Localization.Html_407;
                case "408":
                    return Localization.Html_408;
                case "409":
                    return Localization.Html_409;
                case "410":
                    return Localization.Html_410;
                case "411":
                    return Localization.Html_411;
                case "412":
                    return Localization.Html_412;
                case "413":
                    return Localization.Html_413;
                case "414":
                    return Localization.Html_414;
                case "415":
                    return Localization.Html_415;
                case "500":
                    return Localization.Html_500;
                case "501":
                    return Localization.Html_501;
                case "502":
                    return Localization.Html_502;
                case "503":
                    return Localization.Html_503;
                case "504":
                    return Localization.Html_504;
                case "505":
                    return Localization.Html_505;
                default:
                    return errorCode;
            }
        }

        /// <summary>
        /// Only "401" has a localized RTSP description; every other code is returned as given.
        /// </summary>
        private static string RtspErrorCodeToMessage(string errorCode)
        {
            return errorCode switch
            {
                "401" => Localization.Rtsp_401,
                _ => errorCode
            };
        }
    }
}
