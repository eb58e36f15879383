using TelreRex.Client.SDK;
using TelreRex.UnifiedVideoApiClient;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.UnifiedVideoServer
{
    /// <summary>
    /// Делает следующее - каждые несколько секунд запрашивает статус сервера (по http), сравнивая,
    /// если статус изменился сообщает подписчикам. Предоставляет api для доступа к статусу сервера.
    /// </summary>
    class ServerStatusChecker : StatusCheckerBase<ServerStatus>
    {
        private readonly IHttpVideoClient _unifiedClient;
        private readonly ConnectionErrors _connectionErrors;

        public ServerStatusChecker(IHttpVideoClient unifiedClient, ConnectionErrors connectionErrors, LicenseErrors licenseErrors)
            : base(connectionErrors, licenseErrors)
        {
            _unifiedClient = unifiedClient ?? throw new ArgumentNullException(nameof(unifiedClient));
            _connectionErrors = connectionErrors ?? throw new ArgumentNullException(nameof(connectionErrors));
        }

        /// <summary>
        /// Returns null rather than throwing when either request fails, after recording the error;
        /// callers must treat null as "server unavailable". A refused login (401) and a cancellation
        /// of the token are thrown, for ConnectAsync to report the credentials or no response.
        /// </summary>
        public override async Task<ServerStatus> GetStatusAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Device info is read first; if it fails the camera request is not sent at all.
                var serverInfo = await _unifiedClient.GetDeviceInfoAsync(cancellationToken);
                var cameras = await _unifiedClient.GetCamerasAsync(cancellationToken);

                return new ServerStatus(serverInfo, cameras);
            }
            catch (Exception ex) when (ex is not System.Net.Http.HttpRequestException { StatusCode: System.Net.HttpStatusCode.Unauthorized }
                && (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested))
            {
                // Every other failure is logged as an unknown error here.
                _connectionErrors.AddUnknownError(ex);
            }

            return null;
        }
    }
}
