/*
 * A DominationServer whose connection is approved through an enterprise service.
 * TryCreateImplementation starts the permission subscription and returns an
 * EnterpriseApprovedServer. Its approval callback asks the service for permissions in the
 * background and closes the connection when none are granted. Permissions reach that server
 * through PermissionsSubscriptionAdapter, which combines each approval result with changes pushed
 * by the injected subscription. Disconnect stops that subscription and Dispose releases it.
 */
using System.Diagnostics.CodeAnalysis;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Exceptions;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;

namespace TelreRex.IntegrationV1;

public sealed class EnterpriseAuthDominationServer : DominationServer
{
    /// <summary>
    /// Upper bound for a single approval request; it is combined with the caller's token.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private readonly IEnterpriseClientService _enterpriseService;
    private readonly PermissionsSubscriptionAdapter _permissionsSubscription;
    
    private VideoServerId Inn { get; }
    
    /// <summary>
    /// Основной конструктор.
    /// </summary>
    /// <param name="marker">Маркер подключения.</param>
    /// <param name="inn">Идентификатор видеосервера.</param>
    /// <param name="enterpriseService">Клиент корпоративного сервиса.</param>
    public EnterpriseAuthDominationServer(Marker marker, VideoServerId inn,
        IEnterpriseClientService enterpriseService,
        IServerPermissionsSubscription<VideoServerId, IServerPermissions> permissionsSubscription,
        ICurrentUser currentUser, IServerReporter serverReporter)
        : base(marker, currentUser, serverReporter)
    {
        Inn = inn;
        _enterpriseService = enterpriseService;
        // The adapter is created once and reused across reconnects; Start and Stop are paired with
        // TryCreateImplementation and Disconnect.
        _permissionsSubscription = new PermissionsSubscriptionAdapter(permissionsSubscription);
    }

    public override void Dispose()
    {
        _permissionsSubscription.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Never fails at this stage: it always returns a server and a null report, and errors surface
    /// later through the approval callback.
    /// </summary>
    private protected override bool TryCreateImplementation(ServerConnectionInfo info, string host, ushort port,
        ConnectionErrors connectionErrors, [NotNullWhen(true)] out TelreRexServer? server,
        [NotNullWhen(false)] out IConnectionReport? connectionReport)
    {
        _permissionsSubscription.Start();
        var connection = new EnterpriseApprovedServer(host, port, Inn, () => _enterpriseService.IsConnected,
            (sender, token, cancellationToken) =>
            {
                // Approval runs in the background so the server's callback is not blocked; every
                // failure closes the connection except caller cancellation, which is ignored.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        using var cts = new CancellationTokenSource(Timeout);
                        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token);
                        IServerPermissions? permissions = await _enterpriseService.TryAcquireApproveAsync(Inn, token,
                            error => connectionErrors.EnterpriseAcquireApproveError(error, Marker),
                            linkedCts.Token);
                        // A null result means no approval, so the connection is closed without
                        // updating permissions.
                        if (permissions is null)
                        {
                            sender.Close();
                            return;
                        }

                        _permissionsSubscription.Update(permissions);
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                    {
                        // Ignore
                    }
                    catch (Exception ex)
                    {
                        connectionErrors.EnterpriseAcquireApproveError(ex.Message, Marker);
                        _serverReporter.EnterpriseError(this, ex);
                        sender.Close();
                    }
                });
            },
            _permissionsSubscription);
        server = connection;
        connectionReport = null;
        return true;
    }

    public override void Disconnect()
    {
        // The subscription is stopped before the base closes the connection.
        _permissionsSubscription.Stop();
        base.Disconnect();
    }

    /// <summary>
    /// Exposes one Permissions value to the server: it starts at zero access level with no channel
    /// permissions and is replaced by approval results and by subscription pushes.
    /// </summary>
    private class PermissionsSubscriptionAdapter : IPermissionsSubscription
    {
        private bool _isInited;
        private readonly IServerPermissionsSubscription<VideoServerId, IServerPermissions> _permissionsSubscription;

        public event Action<IServerPermissions>? PermissionsChanged;
        public IServerPermissions Permissions { get; private set; }

        public PermissionsSubscriptionAdapter(IServerPermissionsSubscription<VideoServerId, IServerPermissions> permissionsSubscription)
        {
            _permissionsSubscription = permissionsSubscription;
            Permissions = new ServerPermissions(default, default, Array.Empty<ChannelPermissions>(), AccessLevel.ZeroLevel, default);
        }

        public void Dispose()
        {
            _permissionsSubscription.Dispose();
        }

        public void Start()
        {
            _permissionsSubscription.PermissionsChanged += PermissionsSubscriptionOnPermissionsChanged;
        }

        public void Stop()
        {
            _permissionsSubscription.PermissionsChanged -= PermissionsSubscriptionOnPermissionsChanged;
        }

        /// <summary>
        /// Stores the approval result but raises PermissionsChanged only for the first value;
        /// _isInited is never reset, so later updates, including after a reconnect, are stored
        /// without notification.
        /// </summary>
        public void Update(IServerPermissions permissions)
        {
            Permissions = permissions;
            if (!_isInited)
            {
                _isInited = true;
                PermissionsChanged?.Invoke(Permissions);
            }
        }

        /// <summary>
        /// Pushes from the injected subscription always raise PermissionsChanged and mark the
        /// adapter as initialised.
        /// </summary>
        private void PermissionsSubscriptionOnPermissionsChanged(
            ServerPermissionsArgs<VideoServerId, IServerPermissions> args)
        {
            Permissions = args.Permissions;
            _isInited = true;
            PermissionsChanged?.Invoke(Permissions);
        }
    }
}
