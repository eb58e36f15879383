/*
 * A server connection whose sessions need approval from an enterprise service and whose rights
 * come from a permission subscription. Every transport it opens is an EnterpriseApprovedTcpSession
 * carrying the availability check and the approval callback. After a session connects,
 * ContinueConnectAsync checks that the server's identity matches Inn and then applies the current
 * permissions. Whenever the subscription reports new permissions, the same sequence runs again:
 * update the checker, then refresh security on the server, each channel and each audio source.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;

namespace TelreRex
{
    public class EnterpriseApprovedServer : TelreRexServer
    {
        /// <summary>
        /// Assumes base.SecurityChecker is the instance built by CreateSecurityChecker, which is
        /// passed to the base constructor; any other type would make the cast throw.
        /// </summary>
        private EnterpriseApprovedServerSecurityChecker SecurityChecker => (EnterpriseApprovedServerSecurityChecker)base.SecurityChecker;
        
        private readonly IPermissionsSubscription _permissionsSubscription;

        public VideoServerId Inn { get; }
        private Func<bool> IsEnterpriseAvailable { get; }
        private Action<String, CancellationToken> AcquireApprove { get; }

        [NotNull]
        private NetworkCredential Credential { get; }

        /// <summary>
        /// The server with the identity <paramref name="inn"/>, reached through the enterprise
        /// service: logins are approved by <paramref name="acquireApprove"/>, rights follow
        /// <paramref name="permissionsSubscription"/>.
        /// </summary>
        public EnterpriseApprovedServer([NotNull] string host, ushort port, VideoServerId inn, [NotNull] Func<bool> isEnterpriseAvailable,
            [NotNull] AcquireApproveHandler acquireApprove, [NotNull] IPermissionsSubscription permissionsSubscription)
            : base(host, port, _ => CreateSecurityChecker())
        {
            Inn = inn;
            IsEnterpriseAvailable = isEnterpriseAvailable ?? throw new ArgumentNullException(nameof(isEnterpriseAvailable));
            // Binds this server as the first argument, so sessions only need to supply the token
            // and cancellation token.
            AcquireApprove = (token, cancellationToken) => acquireApprove(this, token, cancellationToken);
            // An empty credential, created once and returned by every GetCredential call.
            Credential = new NetworkCredential();
            _permissionsSubscription = permissionsSubscription ?? throw new ArgumentNullException(nameof(permissionsSubscription));
            // From here on, each PermissionsChanged event re-runs the security refresh in
            // PermissionsSubscriptionOnPermissionsChanged.
            _permissionsSubscription.PermissionsChanged += PermissionsSubscriptionOnPermissionsChanged;
        }

        static ISecurityChecker CreateSecurityChecker()
        {
            // The checker starts from a RefusedServerPermission, which stays in force until the
            // first Update call.
            var refusedPermission = new RefusedServerPermission();
            
            return new EnterpriseApprovedServerSecurityChecker(refusedPermission);
        }

        internal override ITransport CreatePlayerConnection()
        {
            return new EnterpriseApprovedTcpSession(this.Host, this.Port, IsEnterpriseAvailable, AcquireApprove);
        }

        internal override ITransport CreateTransport()
        {
            return new EnterpriseApprovedTcpSession(this.Host, this.Port, IsEnterpriseAvailable, AcquireApprove);
        }

        internal override ITransport CreateTransport(string address)
        {
            // Uses the given address instead of Host but keeps this server's port.
            return new EnterpriseApprovedTcpSession(address, Port, IsEnterpriseAvailable, AcquireApprove);
        }

        internal override NetworkCredential GetCredential()
        {
            return Credential;
        }

        internal override NetworkAdaptersRestriction? GetAdaptersRestriction()
        {
            return NetworkAdaptersRestriction.None;
        }

        internal override async Task ContinueConnectAsync(ITransport session, CancellationToken cancellationToken)
        {
            await session.RequestAllSettings(cancellationToken);
            // Settings are requested before the check, and a mismatch throws before any
            // permissions are applied.
            if (Inn.ToString() != this.Settings.Inn)
            {
                throw new Exception($"Connected to another server: expected = {Inn}, connected = {Settings.Inn}");
            }
            
            // Order matters: the checker is updated first, then the server, channels and audio are
            // refreshed in turn, matching PermissionsSubscriptionOnPermissionsChanged.
            SecurityChecker.Update(_permissionsSubscription.Permissions);
            UpdateSecurity();
            
            foreach (var channel in this.Channels)
            {
                channel.UpdateSecurity();
            }
            
            foreach (var audio in this.Audio)
            {
                audio.UpdateSecurity();
            }
        }

        private void PermissionsSubscriptionOnPermissionsChanged(IServerPermissions serverPermissions)
        {
            // Takes the new permissions from the event argument rather than reading the
            // subscription's Permissions property.
            SecurityChecker.Update(serverPermissions);
            UpdateSecurity();
            
            foreach (var channel in this.Channels)
            {
                channel.UpdateSecurity();
            }
            
            foreach (var audio in this.Audio)
            {
                audio.UpdateSecurity();
            }
        }
    }
}
