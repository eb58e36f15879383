/*
 * Connects to an analytics server with tokens approved by an enterprise service instead of a login
 * and password. LoginAction asks the service for approval within a 10-second limit, installs the
 * returned token as both the Bearer and the HTTP bearer auth, and starts a TokenRefresher that
 * renews it on a background task. A permissions subscription disconnects the server when
 * permissions drop to None. Dispose cancels the lifetime, stops the refresher and unsubscribes
 * before the base cleanup runs.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using Microsoft.Extensions.Logging;

namespace TelreRex.AnalyticsServer;

public class EnterpriseAuthAnalyticsServer : AnalyticsServer
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    /// <summary>
    /// Delays before retrying after failed renewals: the first failure waits 10 s, the second 30 s,
    /// and every later one 100 s.
    /// </summary>
    private static readonly TimeSpan[] ReloginIntervals = [
        TimeSpan.FromSeconds(10),
        TimeSpan.FromSeconds(30),
        TimeSpan.FromSeconds(100)
    ];

    public AnalyticsServerId ServerId { get; }

    private IEnterpriseClientService EnterpriseService { get; }

    private IServerPermissionsSubscription<AnalyticsServerId, AnalyticsServerPermissions> PermissionsSubscription { get; }

    private readonly CancellationTokenSource _lifetime = new();

    /// <summary>
    /// Swapped with Interlocked.Exchange, so a new login and Dispose each dispose whatever
    /// refresher was there before. Null while none runs, including when the token's expiry could
    /// not be read.
    /// </summary>
    private TokenRefresher? _tokenRefresher;

    /// <param name="marker">Идентификатор сервера по IP-адресу или доменному имени</param>
    /// <param name="serverId">Идентификатор сервера в Enterprise</param>
    public EnterpriseAuthAnalyticsServer(Marker marker, AnalyticsServerId serverId, IEnterpriseClientService enterpriseService,
        IServerPermissionsSubscription<AnalyticsServerId, AnalyticsServerPermissions> permissionsSubscription, IServerReporter reporter)
        : base(marker, reporter, null)
    {
        ServerId = serverId;
        EnterpriseService = enterpriseService;
        PermissionsSubscription = permissionsSubscription;
        // Removed again in Dispose before the subscription itself is disposed.
        PermissionsSubscription.PermissionsChanged += PermissionsSubscriptionOnPermissionsChanged;
    }

    public override void Dispose()
    {
        _lifetime.Cancel();
        Interlocked.Exchange(ref _tokenRefresher, null)?.Dispose();
        PermissionsSubscription.PermissionsChanged -= PermissionsSubscriptionOnPermissionsChanged;
        PermissionsSubscription.Dispose();
        base.Dispose();
        _lifetime.Dispose();
    }

    protected override async Task<bool> LoginAction(RequestParameters parameters, ServerInfo serverInfo,
        ConnectionErrors errors, CancellationToken cancellationToken)
    {
        // An existing Bearer means the login already happened; Disconnect clears it, so a
        // reconnect asks for a new approval.
        if (Bearer != null)
            return true;

        (AnalyticsServerPermissions Permissions, string Token)? tokenInfo;
        try
        {
            // The approval call is bounded by both the caller's token and the 10-second Timeout.
            // Cancellation from either one lands in the catch, which records the error and returns
            // false.
            using var timeout = new CancellationTokenSource(Timeout);
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeout.Token);
            tokenInfo = await EnterpriseService.TryAcquireApproveAsync(ServerId, error =>
                    errors.EnterpriseAcquireApproveError(error, Marker),
                combined.Token);
        }
        catch (Exception exception)
        {
            errors.EnterpriseAcquireApproveError(exception.Message, Marker);
            return false;
        }

        // A null result returns false without recording anything here.
        if (tokenInfo is null)
            return false;
        string token = tokenInfo.Value.Token;

        Bearer = new Bearer(token);
        HttpService.SetBearerAuth(token);
        // The refresher's callback replaces both the Bearer and the HTTP auth, keeping them in
        // step; the refresher it replaces, if any, is disposed.
        Interlocked.Exchange(ref _tokenRefresher, TokenRefresher.TryStartNew(token, ServerId, Marker, EnterpriseService, errors, newToken =>
        {
            Bearer = new Bearer(newToken);
            HttpService.SetBearerAuth(newToken);
        }))?.Dispose();

        // Login still succeeds when the token's expiry cannot be read; in that case no refresher
        // runs and the token is not renewed.
        return true;
    }
    
    private void PermissionsSubscriptionOnPermissionsChanged(
        ServerPermissionsArgs<AnalyticsServerId, AnalyticsServerPermissions> args)
    {
        // Only the None permission disconnects; other permission changes are ignored.
        if (args.Permissions == AnalyticsServerPermissions.None)
        {
            Disconnect();
        }
    }

    /// <summary>
    /// Renews the token in a loop on a task its constructor starts, until Dispose cancels its
    /// lifetime.
    /// </summary>
    private sealed class TokenRefresher : IDisposable
    {
        private readonly AnalyticsServerId _serverId;
        private readonly Marker _marker;
        private readonly IEnterpriseClientService _enterpriseService;
        private readonly ConnectionErrors _errors;
        private readonly Action<string> _onNewToken;
        private readonly CancellationTokenSource _lifetime = new();

        private TimeSpan _interval;

        public TokenRefresher(AnalyticsServerId serverId, Marker marker, IEnterpriseClientService enterpriseService,
            TimeSpan interval, ConnectionErrors errors, Action<string> onNewToken)
        {
            _serverId = serverId;
            _marker = marker;
            _enterpriseService = enterpriseService;
            _interval = interval;
            _errors = errors;
            _onNewToken = onNewToken;

            // The task is not awaited; errors inside it are handled by the loop's catches.
            _ = Task.Run(RefreshTokenTask, _lifetime.Token);
        }

        public void Dispose()
        {
            if (!_lifetime.IsCancellationRequested)
                _lifetime.Cancel();
            _lifetime.Dispose();
        }

        public static TokenRefresher? TryStartNew(string token, AnalyticsServerId serverId, Marker marker,
            IEnterpriseClientService enterpriseService, ConnectionErrors errors, Action<string> onNewToken)
        {
            // Returns null when the token cannot be parsed, after the parse error has been
            // recorded.
            return !TryReadExpireInterval(token, marker, errors, out var interval)
                ? null
                : new TokenRefresher(serverId, marker, enterpriseService, interval, errors, onNewToken);
        }

        private async Task RefreshTokenTask()
        {
            // Counts consecutive failed renewals and indexes ReloginIntervals; a successful
            // renewal resets it to zero.
            uint fails = 0;
            while (!_lifetime.IsCancellationRequested)
            {
                try
                {
                    // The loop waits first, so the first renewal comes one interval after the
                    // token was installed, not immediately.
                    await Task.Delay(_interval, _lifetime.Token);
                    using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8));
                    using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
                    var tokenInfo = await _enterpriseService.TryAcquireApproveAsync(_serverId, error =>
                           _errors.EnterpriseAcquireApproveError(error, _marker),
                        combined.Token);
                    // A renewal counts only if a token came back and its expiry can be read;
                    // otherwise the next wait comes from the retry table.
                    if (tokenInfo.HasValue && TryReadExpireInterval(tokenInfo.Value.Token, _marker, _errors, out var interval))
                    {
                        _onNewToken.Invoke(tokenInfo.Value.Token);
                        _interval = interval;
                        fails = 0;
                    }
                    else
                    {
                        _interval = GetReloginInterval(fails++);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    // Any other exception is recorded and retried with the same backoff as an
                    // empty result.
                    _errors.EnterpriseAcquireApproveError(e.Message, _marker);
                    _interval = GetReloginInterval(fails++);
                }
            }
        }

        private static TimeSpan GetReloginInterval(uint @try)
        {
            // For example, @try 0 gives 10 s, 1 gives 30 s, and 2 or more gives the last entry,
            // 100 s.
            return @try < ReloginIntervals.Length ? ReloginIntervals[@try] : ReloginIntervals[^1];
        }

        private static bool TryReadExpireInterval(string jwtToken, Marker marker, ConnectionErrors errors,
            out TimeSpan newInterval)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                var jwtSecurityToken = tokenHandler.ReadToken(jwtToken);
                // Waits two thirds of the token's remaining lifetime; a token valid for 30 more
                // minutes gives a 20-minute interval.
                newInterval = (jwtSecurityToken.ValidTo - DateTime.UtcNow) * 2 / 3d;
                return true;
            }
            catch (Exception e)
            {
                errors.EnterpriseAcquireApproveError(e.Message, marker);
                // Only fills the out parameter: both callers ignore it when false is returned.
                newInterval = TimeSpan.MaxValue;
                return false;
            }
        }
    }
}
