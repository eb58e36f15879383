/*
 * Follows one video channel and turns its changes into calls on a reporter, while mirroring its
 * stream statistics as bindable properties. The constructor copies the current main and sub stream
 * statistics, then subscribes to the channel's PropertyChanged and IPCamError events; Dispose
 * removes both handlers. Property changes refresh the mirrored statistics or report signal and
 * enabled transitions. Each error type is matched to one reporter method, and typed arguments are
 * unpacked for the details they carry.
 */
using System;
using System.ComponentModel;

namespace TelreRex.Configurator.SDK.Models.Channels
{
    public class VideoChannelStateObserver : NotifyObject, IDisposable
    {
        private TelreRexStreamStatistics _mainStreamStatistics;
        private TelreRexStreamStatistics _subStreamStatistics;
        private readonly TelreRexChannel _telreRexChannel;
        private readonly IReporter _reporter;

        public TelreRexStreamStatistics MainStreamStatistics
        {
            get => _mainStreamStatistics;
            private set => SetProperty(ref _mainStreamStatistics, value);
        }

        public TelreRexStreamStatistics SubStreamStatistics
        {
            get => _subStreamStatistics;
            private set => SetProperty(ref _subStreamStatistics, value);
        }

        public VideoChannelStateObserver(TelreRexChannel telreRexChannel, IReporter reporter)
        {
            // Both dependencies are required; a null throws before any subscription is made.
            _telreRexChannel = telreRexChannel ?? throw new ArgumentNullException(nameof(telreRexChannel));
            _reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));

            // Copied before subscribing, so the properties hold values even if the channel never
            // raises a change.
            MainStreamStatistics = _telreRexChannel.MainStreamStatistics;
            SubStreamStatistics = _telreRexChannel.SubStreamStatistics;

            _telreRexChannel.PropertyChanged += TelreRexChannelOnPropertyChanged;
            _telreRexChannel.IPCamError += TelreRexChannelOnIPCamError;
        }

        /// <summary>
        /// Unsubscribes in reverse order of subscription; the reporter is left to its owner.
        /// </summary>
        public void Dispose()
        {
            _telreRexChannel.IPCamError -= TelreRexChannelOnIPCamError;
            _telreRexChannel.PropertyChanged -= TelreRexChannelOnPropertyChanged;
        }

        /// <summary>
        /// Receiver for the translated notifications; every method that takes a source is handed
        /// the error's Source unchanged.
        /// </summary>
        public interface IReporter
        {
            void ReportSignalLost();

            void ReportSignalRestored();

            void ReportChannelEnabled();

            void ReportChannelDisabled();

            void ReportIFrameTimeout(int timeoutSec, IPCamErrorSource source);

            void ReportTimeout(int timeoutSec, IPCamErrorSource source);

            void ReportBufferOverflow(int frameSize, IPCamErrorSource source);

            void ReportHtmlResponseError(string htmlCode, IPCamErrorSource source);

            void ReportRtspResponseError(string rtspCode, IPCamErrorSource source);

            void ReportPtzError(string htmlCode, IPCamErrorSource source);

            void ReportSocketCreationError(IPCamErrorSource source);

            void ReportConnectionFailed(IPCamErrorSource source);

            void ReportHdrOverflow(IPCamErrorSource source);

            void ReportFindBoundaryOutOfRange(IPCamErrorSource source);

            void ReportFindBoundaryNotFound(IPCamErrorSource source);

            void ReportReadContentLengthOutOfRange(IPCamErrorSource source);

            void ReportMediaTypeUnknown(IPCamErrorSource source);

            void ReportUnknownError(string originalMessage, IPCamErrorSource source);
        }

        /// <summary>
        /// Error types that carry details are reported only when the arguments are of the matching
        /// derived type; otherwise the error is dropped silently. Error types outside the listed
        /// cases are ignored too.
        /// </summary>
        private void TelreRexChannelOnIPCamError(object sender, IPCamErrorArgs args)
        {
            switch (args.ErrorType)
            {
                // Timeout errors come in two argument shapes; the plain timeout shape is tested
                // first, then the IFrame timeout shape, and either one reports its own TimeoutSec.
                case IPCamError.Timeout:

                    if (args is IPCamErrorTimeoutArgs timeoutArgs)
                    {
                        _reporter.ReportTimeout(timeoutArgs.TimeoutSec, args.Source);
                        break;
                    }

                    if (args is IPCamErrorIFrameTimeoutArgs iFrameTimeoutArgs)
                    {
                        _reporter.ReportIFrameTimeout(iFrameTimeoutArgs.TimeoutSec, args.Source);
                        break;
                    }

                    break;
                case IPCamError.BufferOverflow:

                    // A buffer overflow is reported with the frame size from its arguments; HTML
                    // and RTSP response errors likewise forward their response codes.
                    if (args is IPCamErrorBufferOverflowArgs overflowArgs)
                    {
                        _reporter.ReportBufferOverflow(overflowArgs.FrameSize, args.Source);
                        break;
                    }

                    break;
                case IPCamError.HtmlResponse:

                    if (args is IPCamHtmlResponseErrorArgs htmlErrorArgs)
                    {
                        _reporter.ReportHtmlResponseError(htmlErrorArgs.HtmlCode, args.Source);
                        break;
                    }

                    break;
                case IPCamError.RtspResponse:

                    if (args is IPCamRtspResponseErrorArgs rtspErrorArgs)
                    {
                        _reporter.ReportRtspResponseError(rtspErrorArgs.RtspCode, args.Source);
                        break;
                    }

                    break;
                case IPCamError.Ptz:

                    // PTZ errors reuse the HTML response argument type and pass its HtmlCode to
                    // ReportPtzError.
                    if (args is IPCamHtmlResponseErrorArgs ptzErrorArgs)
                    {
                        _reporter.ReportPtzError(ptzErrorArgs.HtmlCode, args.Source);
                        break;
                    }

                    break;
                // These error types carry no extra data, so only the source is forwarded.
                case IPCamError.SocketCreation:
                    _reporter.ReportSocketCreationError(args.Source);
                    break;
                case IPCamError.ConnectionFailed:
                    _reporter.ReportConnectionFailed(args.Source);
                    break;
                case IPCamError.HdrOverflow:
                    _reporter.ReportHdrOverflow(args.Source);
                    break;
                case IPCamError.FindBoundary_OutOfRange:
                    _reporter.ReportFindBoundaryOutOfRange(args.Source);
                    break;
                case IPCamError.FindBoundary_NotFound:
                    _reporter.ReportFindBoundaryNotFound(args.Source);
                    break;
                case IPCamError.ReadContentLenght_OutOfRange:
                    _reporter.ReportReadContentLengthOutOfRange(args.Source);
                    break;
                case IPCamError.MediaTypeUnknown:
                    _reporter.ReportMediaTypeUnknown(args.Source);
                    break;
                // An Unknown error whose arguments are not the unknown-error type produces no
                // report.
                case IPCamError.Unknown:

                    if (args is IPCamUnknownErrorArgs unknownErrorArgs)
                    {
                        _reporter.ReportUnknownError(unknownErrorArgs.OriginalMessage, args.Source);
                    }

                    break;
            }
        }

        private void TelreRexChannelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Property names other than the four handled here are ignored.
            switch (args.PropertyName)
            {
                case nameof(TelreRexChannel.MainStreamStatistics):
                    // Goes through SetProperty so listeners of this observer can be notified of
                    // the new statistics.
                    MainStreamStatistics = _telreRexChannel.MainStreamStatistics;
                    break;
                case nameof(TelreRexChannel.SubStreamStatistics):
                    SubStreamStatistics = _telreRexChannel.SubStreamStatistics;
                    break;
                case nameof(TelreRexChannel.IsSignalLost):
                    // Reads the channel's current value at handling time: true reports a lost
                    // signal, false a restored one.
                    if (_telreRexChannel.IsSignalLost)
                    {
                        _reporter.ReportSignalLost();
                    }
                    else
                    {
                        _reporter.ReportSignalRestored();
                    }
                    break;
                case nameof(TelreRexChannel.IsEnabled):
                    // Same pattern for the enabled state: the current value picks the enabled or
                    // disabled report.
                    if (_telreRexChannel.IsEnabled)
                    {
                        _reporter.ReportChannelEnabled();
                    }
                    else
                    {
                        _reporter.ReportChannelDisabled();
                    }
                    break;
            }
        }
    }
}
