using System.Text;

namespace TelreRex.Enterprise.SDK
{
    /// <summary>
    /// Реализация клиента событий Server-Sent Events
    /// </summary>
    public class ServerSentEventsClient
    {
        /// <summary>
        /// Событие на получение данных от сервера
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="name">Имя события</param>
        /// <param name="data">Данные события</param>
        /// <param name="id">Идентификатор события</param>
        /// <param name="retry">Таймаут на переподключение к серверу</param>
        public delegate void NewEventHandler(ServerSentEventsClient sender, string name, string data, string? id, int? retry);

        /// <summary>
        /// Событие на получение данных от сервера
        /// </summary>
        public event NewEventHandler? NewEvent;

        /// <summary>
        /// Событие на ошибку
        /// </summary>
        public event Action<ServerSentEventsClient, Exception>? Error;

        /// <summary>
        /// Событие на изменения состояния подключения
        /// </summary>
        public event Action<ServerSentEventsClient, bool>? IsConnectedChanged;

        /// <summary>
        /// Имя события <see cref="VideoServersChanged"/>
        /// </summary>
        public const string VideoServersChangedEventName = "servers";

        /// <summary>
        /// Имя события <see cref="AnalyticsServersChanged"/>
        /// </summary>
        public const string AnalyticsServersChangedEventName = "analytics_servers";

        /// <summary>
        /// Имя события <see cref="NvrServersChanged"/>
        /// </summary>
        public const string NvrServersChangedEventName = "nvr_servers";

        /// <summary>
        /// Имя события <see cref="RequestsChanged"/>
        /// </summary>
        public const string RequestsChangedEventName = "requests";

        /// <summary>
        /// Имя события <see cref="NvrRequestsChanged"/>
        /// </summary>
        public const string NvrRequestsChangedEventName = "nvr_requests";

        /// <summary>
        /// Имя события <see cref="ServerPermissionsChanged"/>
        /// </summary>
        public const string ServerPermissionsChangedEventName = "permissions";

        /// <summary>
        /// Имя события <see cref="AnalyticsServerPermissionsChanged"/>
        /// </summary>
        public const string AnalyticsServerPermissionsChangedEventName = "analytics_permissions";

        /// <summary>
        /// Имя события <see cref="NvrServerPermissionsChanged"/>
        /// </summary>
        public const string NvrServerPermissionsChangedEventName = "nvr_permissions";

        /// <summary>
        /// Имя события <see cref="UserRemoved"/>
        /// </summary>
        public const string UserRemovedEventName = "user_removed";

        /// <summary>
        /// Имя события <see cref="VideoServerRemoved"/>
        /// </summary>
        public const string VideoServerRemovedEventName = "video_server_removed";

        /// <summary>
        /// Имя события <see cref="AnalyticsServerRemoved"/>
        /// </summary>
        public const string AnalyticsServerRemovedEventName = "analytics_server_removed";

        /// <summary>
        /// Имя события <see cref="NvrServerRemoved"/>
        /// </summary>
        public const string NvrServerRemovedEventName = "nvr_server_removed";

        /// <summary>
        /// Имя события <see cref="RoleRelationsChanged"/>
        /// </summary>
        public const string RoleRelationsChangedEventName = "role_relations_changed";

        /// <summary>
        /// Имя события <see cref="RolePropertiesChanged"/>
        /// </summary>
        public const string RolePropertiesChangedEventName = "role_properties_changed";

        /// <summary>
        /// Имя события <see cref="RoleLocalSecurityChanged"/>
        /// </summary>
        public const string RoleLocalSecurityChangedEventName = "role_local_security_changed";

        /// <summary>
        /// Имя события <see cref="UserLocalSecurityChanged"/>
        /// </summary>
        public const string UserLocalSecurityChangedEventName = "user_local_security_changed";

        /// <summary>
        /// Имя события <see cref="UserComposedLocalSecurityChanged"/>
        /// </summary>
        public const string UserComposedLocalSecurityChangedEventName = "user_composed_local_security_changed";

        /// <summary>
        /// Имя события <see cref="RoleRemoved"/>
        /// </summary>
        public const string RoleRemovedEventName = "role_removed";

        /// <summary>
        /// Имя события <see cref="UserPropertiesChanged"/>
        /// </summary>
        public const string UserPropertiesChangedEventName = "user_properties_changed";

        /// <summary>
        /// Имя события <see cref="OnlineUsersChanged"/>
        /// </summary>
        public const string OnlineUsersChangedEventName = "online_users_changed";

        /// <summary>
        /// Имя события <see cref="LicenseInfo"/>
        /// </summary>
        public const string LicenseInfoEventName = "license_info";

        /// <summary>
        /// Подключен к управлению каналами
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// Подключен ли
        /// </summary>
        public bool IsConnected
        {
            get => _isConnected;
            private set
            {
                // IsConnectedChanged is raised only on a real change, so repeated failed
                // reconnects report false once. The handler runs synchronously inside RunAsync.
                if (_isConnected == value)
                {
                    return;
                }
                _isConnected = value;
                IsConnectedChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Интервал Keep-Alive со стороны сервера
        /// </summary>
        private readonly TimeSpan _keepAliveInterval = TimeSpan.FromSeconds(10.0);

        /// <summary>
        /// Uri подключения
        /// </summary>
        private readonly Uri _uri;

        /// <summary>
        /// Клиент запросов к серверу
        /// </summary>
        private readonly EnterpriseServiceHttp _enterpriseServiceHttp;

        /// <summary>
        /// Интервал переподключения
        /// </summary>
        private readonly TimeSpan _reconnectInterval;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ServerSentEventsClient(EnterpriseServiceHttp enterpriseServiceHttp, TimeSpan reconnectInterval)
        {
            _uri = new Uri(
                enterpriseServiceHttp.Address,
                $"api/EventsSubscription/client?keepAliveInterval={(int)_keepAliveInterval.TotalSeconds}");
            _enterpriseServiceHttp = enterpriseServiceHttp;
            _reconnectInterval = reconnectInterval;
        }

        /// <summary>
        /// Запуск
        /// </summary>
        /// <param name="cancellationToken">Отменяющий токен</param>
        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // The server is asked to send something every 10 s. The 5 s of slack gives a 15 s
            // limit before the connection counts as dead.
            var keepAliveIntervalWithGap = _keepAliveInterval + TimeSpan.FromSeconds(5.0);
            while (!cancellationToken.IsCancellationRequested)
            {
                // One linked source per connection. The timer can cancel just this attempt, while
                // the caller's token still stops everything.
                var keepAliveCancellationTokenSource =
                    CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // A period of zero makes the timer fire once. Change re-arms it on each received
                // line.
                var timer = new Timer(OnTimer, keepAliveCancellationTokenSource, keepAliveIntervalWithGap, TimeSpan.Zero);
                try
                {
                    await using var stream = await _enterpriseServiceHttp.GetStreamAsync(_uri, keepAliveCancellationTokenSource.Token);
                    // Set only after the server has returned a stream, so a failed connect never
                    // reports true.
                    IsConnected = true;
                    using var reader = new StreamReader(stream);
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // Fields are reset for every event, so id and retry do not carry over to
                        // the next one.
                        string? name = default;
                        var data = new StringBuilder();
                        string? id = default;
                        int? retry = default;
                        while (!cancellationToken.IsCancellationRequested)
                        {
                            var line = await reader.ReadLineAsync(keepAliveCancellationTokenSource.Token);
                            if (line is not null)
                            {
                                // Any line re-arms the timer, including ':' comment lines. End of
                                // stream yields null without re-arming, so the timer then cancels
                                // this connection and the outer loop reconnects.
                                timer.Change(keepAliveIntervalWithGap, TimeSpan.Zero);
                            }
                            if (line is null || line.StartsWith(':'))
                            {
                                continue;
                            }
                            else if (line.StartsWith("id:"))
                            {
                                // Trim strips all surrounding whitespace from field values, so
                                // "id:  7 " becomes "7".
                                id = line.Substring("id:".Length).Trim();
                            }
                            else if (line.StartsWith("retry:"))
                            {
                                if (int.TryParse(line.Substring("retry:".Length).Trim(), out var value))
                                {
                                    retry = value;
                                }
                            }
                            else if (line.StartsWith("event:"))
                            {
                                name = line.Substring("event:".Length).Trim();
                            }
                            else if (line.StartsWith("data:"))
                            {
                                // A newline follows each data line, so "data: a" then "data: b"
                                // gives "a" newline "b" newline, using the platform newline.
                                data.AppendLine(line.Substring("data:".Length).Trim());
                            }
                            else if (line == String.Empty)
                            {
                                // A blank line ends an event. Events with no event: name are
                                // dropped, as are blank lines with nothing before them.
                                if (name is null)
                                {
                                    break;
                                }
                                // Handlers run inline in the read loop. A slow handler delays
                                // reading without re-arming the timer, so it can trigger the
                                // keep-alive timeout. An exception thrown by a handler reaches the
                                // catch below and forces a reconnect.
                                NewEvent?.Invoke(this, name, data.ToString(), id, retry);
                                break;
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Cancellation by the caller or by the keep-alive timer is caught above
                    // without raising Error here. A timeout has already been reported by OnTimer.
                    Error?.Invoke(this, ex);
                }
                finally
                {
                    // The timer is disposed first because DisposeAsync waits for a running OnTimer
                    // callback. This keeps the callback from cancelling the source after it has
                    // been disposed.
                    await timer.DisposeAsync();
                    keepAliveCancellationTokenSource.Dispose();
                }
                // Cleared after cleanup on every exit from a connection, including cancellation.
                IsConnected = false;
                try
                {
                    // Waits before each reconnect, including after the stream ends cleanly.
                    // Cancellation ends the wait early, and the loop condition then stops
                    // RunAsync.
                    await Task.Delay(_reconnectInterval, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It cancels only this connection's linked source, which
        /// stops the pending read, so Error is raised from that thread rather than from RunAsync.
        /// </summary>
        private void OnTimer(object? state)
        {
            if (state is CancellationTokenSource cancellationTokenSource)
            {
                cancellationTokenSource.Cancel();
                Error?.Invoke(this, new TimeoutException("Keep Alive Timeout"));
            }
        }
    }
}
