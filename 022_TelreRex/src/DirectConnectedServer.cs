/*
 * A server reached directly over TCP with a NetworkCredential, defaulting to guest/guest. It plugs
 * into the base server by overriding factory methods: the transports it builds itself are
 * DirectConnectedTcpSession instances given the credential from GetCredential, and on older
 * servers the realtime and player connections use Port and Port + 1. After a session connects,
 * ContinueConnectAsync unsets a pending junk setting, if any, and then requests all settings.
 * Security checks are bound to a user name and rebuilt when credentials change.
 */
using TelreRex.Messaging;
using TelreRex.Utils;
using JetBrains.Annotations;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex
{
    public class DirectConnectedServer : TelreRexServer
    {
        private readonly SecurityObserver _securityObserver;

        /// <summary>
        /// Hides the base property; the cast holds because CreateAdministrativeMethods returns this
        /// type.
        /// </summary>
        public new DirectConnectedServerAdministrativeMethods AdministrativeMethods =>
            (DirectConnectedServerAdministrativeMethods)base.AdministrativeMethods;

        [NotNull] 
        private NetworkCredential Credential { get; }

        public DirectConnectedServer([NotNull] string host, ushort port)
            : this(host, port, new NetworkCredential("guest", "guest")) { }

        public DirectConnectedServer([NotNull] string host, ushort port, NetworkCredential credential)
            : base(host, port, s => CreateSecurityChecker((DirectConnectedServer)s, credential.UserName))
        {
            Credential = credential;
            _securityObserver = new SecurityObserver(this);
        }

        protected override TelreRexServerAdministrativeMethods CreateAdministrativeMethods()
        {
            return new DirectConnectedServerAdministrativeMethods(this);
        }
        
        [NotNull]
        public ISecurityChecker GetSecurityFor([NotNull] string userName)
        {
            return CreateSecurityChecker(this, userName);
        }

        private static ISecurityChecker CreateSecurityChecker(DirectConnectedServer server, string userName)
        {
            return new DirectConnectedServerSecurityChecker(server, userName);
        }

        internal override ITransport CreateRealtimeConnection()
        {
            if (IsOldServer)
            {
                // Old servers: realtime traffic on Port and player traffic on Port + 1; newer
                // servers keep the base realtime connection and put the player on Port.
                return new DirectConnectedTcpSession(Host, Port, GetCredential());
            }
            return base.CreateRealtimeConnection();
        }

        internal override ITransport CreatePlayerConnection()
        {
            if (IsOldServer)
            {
                // The sum is cast back to ushort, so port 65535 would wrap to 0.
                return new DirectConnectedTcpSession(Host, (ushort)(Port + 1), GetCredential());
            }
            return new DirectConnectedTcpSession(Host, Port, GetCredential());
        }

        internal TelreRexUser GetCurrentUser()
        {
            return Security.GetUserByName(Credential.UserName);
        }

        internal override NetworkAdaptersRestriction? GetAdaptersRestriction()
        {
            // The ?. means no matching user gives no adapter restriction (null).
            return GetCurrentUser()?.Deny.Net.Adapters;
        }

        public void SetCredentials([NotNull] string login,  [NotNull] string password)
        {
            if (login == null)
            {
                throw new ArgumentNullException(nameof(login));
            }
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }
            // Updated in place on the same object GetCredential hands to transports created
            // afterwards.
            Credential.UserName = login;
            Credential.Password = password;
            // The checker is replaced so permission checks follow the new login.
            SecurityChecker = CreateSecurityChecker(this, login);
        }

        internal override ITransport CreateTransport()
        {
            return new DirectConnectedTcpSession(Host, Port, GetCredential());
        }

        internal override ITransport CreateTransport(string address)
        {
            return new DirectConnectedTcpSession(address, Port, GetCredential());
        }

        internal override NetworkCredential GetCredential()
        {
            return Credential;
        }

        internal override async Task ContinueConnectAsync(ITransport session, CancellationToken cancellationToken)
        {
            var junkSetting = JunkSettingForTheNextTryToConnect;
            if (!string.IsNullOrEmpty(junkSetting))
            {
                // Cleared before the unset is sent, so a later reconnect does not send it again.
                JunkSettingForTheNextTryToConnect = null;
                session.SendRequest(new UnsetCommand(junkSetting));
            }
            // Awaited last, so the connect step finishes only when the settings request completes.
            await session.RequestAllSettings(cancellationToken).ConfigureAwait(false);
        }

        [PublicAPI]
        public Task<TSettings> ApplySettingsAsync<TSettings>(SettingsSnapshot<TSettings, DirectConnectedServer> settingsSnapshot, Action<string> trace, bool suppressReconnection, CancellationToken cancellationToken)
        {
            EnsureConnected();
            // Trace and SuppressReconnection are stored on the snapshot object itself before it is
            // applied.
            settingsSnapshot.Trace = trace;
            settingsSnapshot.SuppressReconnection = suppressReconnection;
            return settingsSnapshot.ApplyAsync(this, cancellationToken);
        }
    }
}
