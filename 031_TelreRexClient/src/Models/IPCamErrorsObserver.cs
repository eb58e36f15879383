using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.ComponentModel;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Common;

namespace TelreRex.Client.Models
{
    // The client SDK's camera errors (what IIPCameraChannel raises), not the server protocol's ones of namespace TelreRex.
    using IPCamErrorArgs = TelreRex.Client.SDK.IPCamErrorArgs;
    using IPCamErrorTimeoutArgs = TelreRex.Client.SDK.IPCamErrorTimeoutArgs;
    using IPCamErrorIFrameTimeoutArgs = TelreRex.Client.SDK.IPCamErrorIFrameTimeoutArgs;
    using IPCamErrorBufferOverflowArgs = TelreRex.Client.SDK.IPCamErrorBufferOverflowArgs;
    using IPCamHtmlResponseErrorArgs = TelreRex.Client.SDK.IPCamHtmlResponseErrorArgs;
    using IPCamError = TelreRex.Client.SDK.IPCamError;

    /// <summary>
    /// Writes camera errors and camera state changes to the events log, keeping one subscription
    /// per channel in the collection.
    /// </summary>
    public class IPCamErrorsObserver : IDisposable
    {
        private readonly IChannelsProvider _channelsProvider;
        private readonly IAppEventsLogConfiguration _configuration;
        private readonly IPCamErrorReporter _ipCamErrorsReporter;
        private readonly CamStateReporter _camStateReporter;
        /// <summary>
        /// One dictionary holds the error subscriptions of camera channels; the second holds
        /// property-change subscriptions for every channel.
        /// </summary>
        private readonly ConcurrentDictionary<IIPCameraChannel, IDisposable> _ipCamErrorSubscriptions = new ConcurrentDictionary<IIPCameraChannel, IDisposable>();
        private readonly ConcurrentDictionary<IServerChannel, IDisposable> _camStateSubscriptions = new ConcurrentDictionary<IServerChannel, IDisposable>();

        public IPCamErrorsObserver(IChannelsProvider channelsProvider, IAppEventsLog eventsLog, IAppEventsLogConfiguration configuration)
        {
            _channelsProvider = channelsProvider;
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _ipCamErrorsReporter = new IPCamErrorReporter(eventsLog, channelsProvider);
            _camStateReporter = new CamStateReporter(eventsLog);

            // Only channels added after construction are subscribed here; channels already in the
            // collection get no handler.
            ((INotifyCollectionChanged)_channelsProvider.AllChannels).CollectionChanged += ChannelsOnCollectionChanged;

        }

        public void Dispose()
        {
            ((INotifyCollectionChanged)_channelsProvider.AllChannels).CollectionChanged -= ChannelsOnCollectionChanged;
            foreach (var subscription in _ipCamErrorSubscriptions.Values)
            {
                subscription.Dispose();
            }
            _ipCamErrorSubscriptions.Clear();

            foreach (var subscription in _camStateSubscriptions.Values)
            {
                subscription.Dispose();
            }
            _camStateSubscriptions.Clear();
        }
        private void SubscribeTo(IServerChannel channel)
        {
            if (channel is IIPCameraChannel ipCamera)
            {
                // The update factory returns the existing token, so a channel added twice is still
                // subscribed only once.
                _ipCamErrorSubscriptions.AddOrUpdate(ipCamera,
                    cameraChannel => new DisposableToken<IIPCameraChannel>(cameraChannel, token =>
                    {
                        token.Instance.IPCameraError += OnIPCameraError;
                    }, token =>
                    {
                        token.Instance.IPCameraError -= OnIPCameraError;
                    }),
                    (_, previousSubscription) => previousSubscription);
            }
            _camStateSubscriptions.AddOrUpdate(channel,
                channelToWatch => new DisposableToken<IServerChannel>(channelToWatch, token =>
                {
                    token.Instance.PropertyChanged += OnIPCameraPropertyChanged;
                }, token =>
                {
                    token.Instance.PropertyChanged -= OnIPCameraPropertyChanged;
                }),
                (_, previousSubscription) => previousSubscription);
        }

        private void ChannelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    // The cast throws if an added item is not an IServerChannel.
                    foreach (IServerChannel addedChannel in args.NewItems)
                    {
                        SubscribeTo(addedChannel);
                    }

                    break;
                }
                // Other actions such as Reset or Replace are ignored, so their channels stay
                // subscribed until Dispose.
                case NotifyCollectionChangedAction.Remove:
                {
                    foreach (IServerChannel removedChannel in args.OldItems)
                    {
                        if (removedChannel is IIPCameraChannel ipCamera && _ipCamErrorSubscriptions.TryRemove(ipCamera, out var 
                                subscription))
                        {
                            subscription.Dispose();
                        }

                        if (_camStateSubscriptions.TryRemove(removedChannel, out var channelSubscription))
                        {
                            channelSubscription.Dispose();
                        }

                    }
                    break;
                }
            }
        }

        private void OnIPCameraError(object sender, IPCamErrorArgs args)
        {
            var channel = (IServerChannel)sender;

            // Key-frame timeouts are logged even when the server has HideIPCamErrors set; every
            // other error obeys that flag.
            if (!(args is IPCamErrorIFrameTimeoutArgs) && _configuration.ContainsFlag(channel.Server.Marker, SystemEventsFlags.HideIPCamErrors))
            {
                return;
            }
            var marker = channel.Marker;
            var source = args.Source;
            var serverName = channel.Server.Name;

            // Channels without log read permission produce no entry.
            if (!channel.CanReadLog)
            {
                return;
            }

            switch (args)
            {
                case IPCamErrorTimeoutArgs timeoutArgs:
                    _ipCamErrorsReporter.Timeout(marker, timeoutArgs.TimeoutSec, source, serverName);
                    break;
                case IPCamErrorIFrameTimeoutArgs timeoutArgs:
                    _ipCamErrorsReporter.KeyFrameTimeout(marker, timeoutArgs.TimeoutSec, source, serverName);
                    break;
                case IPCamErrorBufferOverflowArgs overflowArgs:
                    _ipCamErrorsReporter.BufferOverflow(marker, overflowArgs.FrameSize, source, serverName);
                    break;
                case IPCamHtmlResponseErrorArgs htmlResponseArgs:
                    switch (args.ErrorType)
                    {
                        case IPCamError.HtmlResponse:
                            _ipCamErrorsReporter.HtmlResponse(marker, htmlResponseArgs.HtmlCode, source, serverName);
                            break;
                        case IPCamError.PtzHtmlResponse:
                            _ipCamErrorsReporter.PtzHtmlResponse(marker, htmlResponseArgs.HtmlCode, source, serverName);
                            break;
                        default:
                            // Any other error type carried by HTML response args is dropped
                            // without a log entry.
                            return;
                    }
                    break;
                case IpCamUnknownErrorArgs unknownErrorArgs:
                    _ipCamErrorsReporter.UnknownError(marker, source, unknownErrorArgs.OriginalMessage, serverName);
                    break;
                default:
                    // Error types not listed here are dropped without a log entry.
                    switch (args.ErrorType)
                    {
                        case IPCamError.UnknownError:
                            _ipCamErrorsReporter.UnknownError(marker, source, serverName);
                            break;
                        case IPCamError.PtzError:
                            _ipCamErrorsReporter.PtzError(marker, source, serverName);
                            break;
                        case IPCamError.SocketCreation:
                            _ipCamErrorsReporter.SocketCreation(marker, source, serverName);
                            break;
                        case IPCamError.ConnectionFailed:
                            _ipCamErrorsReporter.ConnectionFailed(marker, source, serverName);
                            break;
                        case IPCamError.HdrOverflow:
                            _ipCamErrorsReporter.HdrOverflow(marker, source, serverName);
                            break;
                        case IPCamError.FindBoundaryOutOfRange:
                            _ipCamErrorsReporter.FindBoundary_OutOfRange(marker, source, serverName);
                            break;
                        case IPCamError.FindBoundaryNotFound:
                            _ipCamErrorsReporter.FindBoundary_NotFound(marker, source, serverName);
                            break;
                        case IPCamError.ReadContentLengthOutOfRange:
                            _ipCamErrorsReporter.ReadContentLenght_OutOfRange(marker, source, serverName);
                            break;
                        case IPCamError.MediaTypeUnknown:
                            _ipCamErrorsReporter.MediaTypeUnknown(marker, source, serverName);
                            break;
                    }
                    break;
            }
        }

        private void OnIPCameraPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            var channel = (IServerChannel)sender;
            if (args.PropertyName == nameof(channel.IsEnabled))
            {
                if (channel.IsEnabled)
                {
                    _camStateReporter.CameraEnabled(channel);
                }
                else
                {
                    _camStateReporter.CameraDisabled(channel);
                }
            }
            else if (args.PropertyName == nameof(channel.IsNoSignal))
            {
                // Only the restore of a signal is logged; losing the signal writes nothing here.
                if (!channel.IsNoSignal)
                {
                    _camStateReporter.CameraSignalRestored(channel);
                }
            }
            else if (args.PropertyName == nameof(channel.CanRealtimeVideo))
            {
                if (channel.CanRealtimeVideo)
                {
                    _camStateReporter.CameraAccessEnable(channel);
                }
                else
                {
                    _camStateReporter.CameraAccessDisable(channel);
                }
            }
        }
    }
}
