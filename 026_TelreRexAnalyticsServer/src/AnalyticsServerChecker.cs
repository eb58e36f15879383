using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Helpers;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// Reads an analytics server's status: its information, then (after the login that the server's
/// kind of sign-in does) its channels and, where the server reports them, its licence faults. The
/// first read is the server's connection; later ones, every few seconds, tell the server of changes
/// and of a lost connection.
/// </summary>
internal sealed class AnalyticsServerChecker : StatusCheckerBase<AnalyticsServerStatus>
{
    private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

    private readonly AnalyticServiceHttp _httpService;
    private readonly ConnectionHandler _handler;

    public AnalyticsServerChecker(AnalyticServiceHttp httpService, ConnectionErrors connectionErrors,
        LicenseErrors licenseErrors, ConnectionHandler handler)
        : base(connectionErrors, licenseErrors)
    {
        _httpService = httpService ?? throw new ArgumentNullException(nameof(httpService));
        _handler = handler ?? throw new ArgumentNullException(nameof(handler));
    }

    /// <summary>
    /// Null when the login fails (its errors are recorded); a failed request throws.
    /// </summary>
    public override async Task<AnalyticsServerStatus> GetStatusAsync(CancellationToken cancellationToken)
    {
        var parameters = new RequestParameters { ServerAddress = _handler.ServerUri, Timeout = RequestTimeout };
        var serverInfo = await _httpService.Server.GetServerInfoAsync(parameters, cancellationToken).ConfigureAwait(false);
        if (!await _handler.LoginAction(parameters, serverInfo, ConnectionErrors, cancellationToken).ConfigureAwait(false))
            return null;

        var channels = await _httpService.Channels.GetAnalyticsChannelsInfoAsync(parameters, cancellationToken).ConfigureAwait(false);
        if (ServerFeatures.IsLicenseCheckingReportSupported(VersionEx.Parse(serverInfo.ApiVersion)))
        {
            var licenseChecking = await _httpService.Server.GetServerLicenseCheckingInfoAsync(parameters, cancellationToken).ConfigureAwait(false);
            LicenseErrors.SetErrors(licenseChecking?.Errors ?? []);
        }

        return new AnalyticsServerStatus(serverInfo, channels);
    }

    /// <summary>
    /// The event stream broke: the server is asked at once whether it is still there.
    /// </summary>
    public void OnRealtimeEventSubscriptionFailed() => CheckNow();

    /// <summary>
    /// Where the server is and how this client signs in to it.
    /// </summary>
    public sealed class ConnectionHandler(
        Uri serverUri,
        Func<RequestParameters, ServerInfo, ConnectionErrors, CancellationToken, Task<bool>> loginAction)
    {
        public Uri ServerUri { get; } = serverUri;

        public Func<RequestParameters, ServerInfo, ConnectionErrors, CancellationToken, Task<bool>> LoginAction { get; } = loginAction;
    }
}
