/*
 * Represents a server reached through an uplink session that already exists. The session serves as
 * the transport and supplies the credential, so address-based transports cannot be created and no
 * adapter restriction applies. Connecting refreshes security before the base connect step, and
 * incoming AuthClientSignal messages are re-raised as ExternalUserAuthentificated.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Settings;

namespace TelreRex
{
	/// <summary>
	/// Class contains special characteristics of uplinked server.
	/// </summary>
	[PublicAPI]
	public class UplinkedServer : TelreRexServer
	{
		private readonly Networking.UplinkSession _session;

		public event Action<UplinkedServer, Guid, uint>? ExternalUserAuthentificated;
		public VideoServerId Inn { get; private set; }
		public string Title { get; private set; }

		internal void UpdateTitle(string newTitle) => Title = newTitle;

		internal UplinkedServer(Networking.UplinkSession session) : 
			base(session.HostName, session.Port, s => new UplinkedServerSecurityChecker((UplinkedServer)s))
		{
			_session = session;
		}

		/// <summary>
		/// Returns the same session on every call instead of opening a new connection.
		/// </summary>
		internal override ITransport CreateTransport()
			=> _session;

		internal override ITransport CreateTransport(string address)
			=> throw new InvalidOperationException();

		internal override NetworkCredential GetCredential()
			=> _session.Credential;

		internal override NetworkAdaptersRestriction? GetAdaptersRestriction()
			=> NetworkAdaptersRestriction.None;

		internal override Task ContinueConnectAsync(ITransport session, CancellationToken cancellationToken)
		{
			UpdateSecurity();
			return base.ContinueConnectAsync(session, cancellationToken);
		}

		internal override ITransport CreatePlayerConnection()
			=> throw new NotImplementedException("REQUEST_CONN(34) should be here.");

		/// <summary>
		/// Base handling runs first, so the event fires after the message has been processed as
		/// usual.
		/// </summary>
		internal override void OnNewMessage(TelreRexMessage msg)
		{
			base.OnNewMessage(msg);
			if (msg is TelreRex.Messaging.AuthClientSignal signal)
				ExternalUserAuthentificated?.Invoke(this, signal.Id, signal.InternalId );
		}

		/// <summary>
		/// Loads every setting before subscribing to setting updates, then requests the server
		/// time.
		/// </summary>
		internal async Task ReadPropertiesAsync(CancellationToken cancellationToken)
		{
			await _session.RequestAllSettingsAsync(cancellationToken);
			_session.SendRequest(new TelreRex.Messaging.SubscribeSettingsCommand());
			await _session.RequestTimeAsync(cancellationToken);
		}

		/// <summary>
		/// Inn changes only here; Title can also change through UpdateTitle.
		/// </summary>
		public void SetProperties(VideoServerId inn, string title)
		{
			this.Inn = inn;
			this.Title = title;
		}
	}
}
