/*
 * Sends commands to a server over its primary connection. Once ConnectAsync has opened a secondary
 * connection to another address, realtime filter commands are split between the two, while other
 * commands go straight to the server. The last full filter and the last filter sent to each side
 * are remembered, so a side gets a request only when its channel list changes, and the full filter
 * can be re-applied after the secondary drops or returns. A background loop queries network
 * statistics over the secondary every 10 seconds, and a single reconnect loop retries a dropped
 * secondary until it succeeds or Dispose cancels it.
 */
using JetBrains.Annotations;
using TelreRex.Messaging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex
{
    /// <summary>
    /// Маршрутизирует запросы между основным и вторичным соединениями для отказоустойчивости.
    /// </summary>
    internal class DoubleAdapterRequestDispatcher : IRequestDispatcher, IDisposable
    {
        private SecondaryControlConnection _secondConnection;
        /// <summary>
        /// Возвращает сервер.
        /// </summary>
        TelreRexServer Server { get; }

        private readonly CancellationTokenSource _disposeCancellation = new CancellationTokenSource();
        private readonly object _syncRoot = new object();
        /// <summary>
        /// This is set to 1 while a reconnect loop runs, so TryReconnectSecondConnection starts at
        /// most one loop.
        /// </summary>
        private int _reconnectLoopActive;
        /// <summary>
        /// _oldFilter is the last full filter requested; _oldFilter1 and _oldFilter2 are what the
        /// primary and secondary last received.
        /// </summary>
        private SetRealtimeFilterCommand _oldFilter;

        private SetRealtimeFilterCommand _oldFilter1;
        private SetRealtimeFilterCommand _oldFilter2;

        /// <summary>
        /// Инициализирует объект <see cref="DoubleAdapterRequestDispatcher"/>.
        /// </summary>
        /// <param name="server">Сервер.</param>
        /// <exception cref="ArgumentNullException"><paramref name="server"/> - <see langword="null"/></exception>
        public DoubleAdapterRequestDispatcher([NotNull] TelreRexServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
            // These start with no channels, so the first filter that has channels differs from
            // them and is sent.
            _oldFilter = CreateEmptyRealtimeFilter();
            _oldFilter1 = CreateEmptyRealtimeFilter();
            _oldFilter2 = CreateEmptyRealtimeFilter();
        }

        private SetRealtimeFilterCommand CreateEmptyRealtimeFilter()
        {
            return new SetRealtimeFilterCommand(RealtimeFilterServerMode.None, new RealtimeFilterChannelMode[0]);
        }

        private void SplitFilter(SetRealtimeFilterCommand inputFilter, NetworkAdaptersRestriction adaptersRestriction, out SetRealtimeFilterCommand filter1, out SetRealtimeFilterCommand filter2)
        {
            TelreRexChannels channels = Server.Channels;

            // A channel with missing statistics counts as 0. List positions follow the order of
            // Server.Channels, and the splitter indexes them by channel position.
            var splitter = new RealtimeFilterSplitter()
            {
                Old1 = _oldFilter1,
                Old2 = _oldFilter2,
                CurrentTraffic1 = Server.Settings.Eth0OutSpeed,
                CurrentTraffic2 = Server.Settings.Eth3OutSpeed,
                MainKeys = channels.Select(c => c.MainStreamStatistics?.TrafficKeyFrames ?? 0).ToList(),
                MainDeltas = channels.Select(c => c.MainStreamStatistics?.TrafficDeltaFrames ?? 0).ToList(),
                SubKeys = channels.Select(c => c.SubStreamStatistics?.TrafficKeyFrames ?? 0).ToList(),
                SubDeltas = channels.Select(c => c.SubStreamStatistics?.TrafficDeltaFrames ?? 0).ToList(),
                AdaptersRestriction = adaptersRestriction
            };

            splitter.SplitFilter(inputFilter, out filter1, out filter2);
        }

        /// <inheritdoc/>
        public void SendRequest(ISerializableCommand command)
        {
            var filterCommand = command as SetRealtimeFilterCommand;
            if (filterCommand != null)
            {
                SendFilter(filterCommand);
                return;
            }

            Server.SendRequest(command);
        }

        private void SendFilter(SetRealtimeFilterCommand filter)
        {
            lock (_syncRoot)
            {
                _oldFilter = filter;
                // The type pattern also fails on null, and in that case the filter is handled as
                // if the secondary were down.
                if (_secondConnection.IsConnected && Server.GetAdaptersRestriction() is NetworkAdaptersRestriction adaptersRestriction)
                {
                    SetRealtimeFilterCommand filter1;
                    SetRealtimeFilterCommand filter2;
                    // When the server host equals Settings.IP4, the splitter's outputs are
                    // swapped, so its first result goes to the secondary connection and its second
                    // to the primary.
                    if (Server.Host == Server.Settings.IP4)
                    {
                        SplitFilter(filter, adaptersRestriction, out filter2, out filter1);
                    }
                    else
                    {
                        SplitFilter(filter, adaptersRestriction, out filter1, out filter2);
                    }

                    // Only channel lists are compared, so a change of ServerMode alone sends
                    // nothing.
                    if (!_oldFilter1.Channels.SequenceEqual(filter1.Channels))
                    {
                        SendRequestToAdapter1(filter1);
                        _oldFilter1 = filter1;
                    }

                    if (!_oldFilter2.Channels.SequenceEqual(filter2.Channels))
                    {
                        SendRequestToAdapter2(filter2);
                        _oldFilter2 = filter2;
                    }

                    return;
                }

                if (!_oldFilter1.Channels.SequenceEqual(filter.Channels))
                {
                    SendRequestToAdapter1(filter);
                    _oldFilter1 = filter;
                }

                // Without a secondary, everything goes to the primary. Marking the secondary as
                // empty makes any later split send its part again.
                _oldFilter2 = CreateEmptyRealtimeFilter();
            }

            void SendRequestToAdapter1(ISerializableCommand request)
            {
                Server.SendRequest(request);
            }

            void SendRequestToAdapter2(ISerializableCommand request)
            {
                _secondConnection.SendRequest(request);
            }
        }

        /// <inheritdoc/>
        public async Task ConnectAsync(string anotherIP, CancellationToken cancellationToken)
        {
            _secondConnection = new SecondaryControlConnection(anotherIP, Server.Port, Server.GetCredential(), _ => Server.CreateTransport(anotherIP));
            _secondConnection.Disconnected += SecondConnectionDisconnected;
            _secondConnection.NewMessage += SecondConnectionNewMedia;
            // Handlers are attached before connecting. If the connect fails, it throws here and
            // the statistics loop never starts.
            await _secondConnection.ConnectAsync(cancellationToken).ConfigureAwait(false);

            DoNetworkStatQuery();
        }

        private void DoNetworkStatQuery()
        {
            async Task UpdateNetworkStatistics()
            {
                // This runs until Dispose. Query failures are ignored, and the next try comes 10
                // seconds later.
                while (!_disposeCancellation.IsCancellationRequested)
                {
                    if (_secondConnection.IsConnected)
                    {
                        try
                        {
                            TelreRexServerSettings.QueryNetworkStatisticsInternal(_secondConnection);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(10), _disposeCancellation.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }

            Task.Run(UpdateNetworkStatistics, _disposeCancellation.Token);
        }

        private void SecondConnectionNewMedia(object sender, TelreRexMessage msg)
        {
            Server.OnNewMessage(msg);
        }

        private void SecondConnectionDisconnected(object sender, DisconnectedEventArgs e)
        {
            // Handlers are removed from the dropped connection first, and are attached again only
            // after a successful reconnect.
            OnClosingSecondConnection((SecondaryControlConnection)sender);
            if (_disposeCancellation.IsCancellationRequested)
            {
                return;
            }

            // If the secondary carried channels, the last full filter is sent again so SendFilter
            // can route it without the secondary. Any error from that is ignored.
            bool oldSecondFilterNotEmpty = _oldFilter2.Channels.Any(item => item != RealtimeFilterChannelMode.None);
            if (oldSecondFilterNotEmpty)
            {
                try
                {
                    SendFilter(_oldFilter);
                }
                catch (Exception)
                {
                }
            }

            // The server is told of the failure even when the event carried no exception.
            Server.OnSecondaryNetworkAdapterError(e.Exception ?? new Exception());

            TryReconnectSecondConnection();
        }

        private async Task<bool> TryReconnectAndSendFilter(CancellationToken cancellationToken)
        {
            try
            {
                // The same connection object is reconnected, keeping the address and transport
                // factory given in ConnectAsync.
                await _secondConnection.ConnectAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                // This re-applies the full filter, which now splits across both sides. If that
                // fails, the connection is closed so the next attempt starts from scratch.
                SendFilter(_oldFilter);
            }
            catch (Exception)
            {
                _secondConnection.Close();
                return false;
            }

            return true;
        }

        private void TryReconnectSecondConnection()
        {
            // Only the caller that turns the flag from 0 to 1 starts a loop; any other caller
            // returns.
            if (Interlocked.Exchange(ref _reconnectLoopActive, 1) == 1)
            {
                return;
            }

            async Task TryReconnect()
            {
                while (!_disposeCancellation.IsCancellationRequested)
                {
                    // Each attempt ends after 10 seconds or on Dispose, whichever comes first.
                    using var reconnectCancellation = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                    using var _ = _disposeCancellation.Token.Register(() => reconnectCancellation.Cancel());

                    if (await TryReconnectAndSendFilter(reconnectCancellation.Token))
                    {
                        _secondConnection.Disconnected += SecondConnectionDisconnected;
                        _secondConnection.NewMessage += SecondConnectionNewMedia;
                        // The flag is cleared before the check below, so the manual disconnect
                        // call can start a new loop.
                        Volatile.Write(ref _reconnectLoopActive, 0);
                        // A drop before the handlers were attached raised no event, so it is handled here.
                        if (!_secondConnection.IsConnected)
                        {
                            SecondConnectionDisconnected(_secondConnection, new DisconnectedEventArgs(CloseReason.Unknown));
                        }

                        break;
                    }

                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(10), _disposeCancellation.Token);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }

            Task.Run(TryReconnect, _disposeCancellation.Token);
        }

        private void OnClosingSecondConnection(SecondaryControlConnection connection)
        {
            connection.Disconnected -= SecondConnectionDisconnected;
            connection.NewMessage -= SecondConnectionNewMedia;
        }

        public void Dispose()
        {
            _disposeCancellation.Cancel();
            _disposeCancellation.Dispose();
            // Handlers come off before Close, so closing does not run the disconnect handling and
            // its reconnect loop.
            OnClosingSecondConnection(_secondConnection);
            _secondConnection.Close();
        }
    }
}
