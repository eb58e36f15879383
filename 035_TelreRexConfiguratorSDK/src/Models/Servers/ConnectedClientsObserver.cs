/*
 * Polls a directly connected server for its connected clients and publishes a sorted,
 * display-ready list for a UI. A timer starts the first poll at once and repeats it every refresh
 * period. Each poll fetches the clients, asks the enterprise service for names of the external
 * users, and hands both results to Update on the dispatcher. Update rebuilds the whole list,
 * ordered by user, then host, then port. Failures only set Error and keep the last list. Dispose
 * cancels any fetch in flight and stops the timer.
 */
using Catel.Services;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.Configurator.SDK.Services;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.UICommon.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace TelreRex.Configurator.SDK.Models.Servers;

public class ConnectedClientsObserver : NotifyObject, IDisposable
{
	/// <summary>
	/// Writable backing list behind ConnectedClients; Update replaces its whole contents on each
	/// successful poll.
	/// </summary>
	private readonly AdvancedObservableCollection<ConnectedClientDescription> _connectedClients;
	private string? _error;
	private IReadOnlyList<string>? _errorsEnterpriseMatchInternalId;
	private readonly DirectConnectedServer _server;
	private readonly IDispatcherService _dispatcherService;
	private readonly IEnterpriseControlService _enterpriseService;
	private readonly Timer _timer;
	private readonly TimeSpan _refreshPeriod;
	private readonly CancellationTokenSource _lifetime;
	/// <summary>
	/// 0 while the object is alive; Dispose switches it to 1 atomically.
	/// </summary>
	private int _disposed;
	public ReadOnlyObservableCollection<ConnectedClientDescription> ConnectedClients { get; }
	public string? Error
	{
		get => _error;
		private set => SetProperty(ref _error, value);
	}

	/// <summary>
	/// Сообщения об ошибках обогащения данных об управляющих клиентах
	/// </summary>
	public IReadOnlyList<string>? ErrorsEnterpriseMatchInternalId
	{
		get => _errorsEnterpriseMatchInternalId;
		set => SetProperty(ref _errorsEnterpriseMatchInternalId, value);
	}

	/// <summary>
	/// The timer's due time is zero, so the first poll starts right away and then repeats every
	/// refreshPeriod.
	/// </summary>
	public ConnectedClientsObserver(DirectConnectedServer server, TimeSpan refreshPeriod,
		IDispatcherService dispatcherService, IEnterpriseControlService enterpriseService)
	{
		_server = server ?? throw new ArgumentNullException(nameof(server));
		_dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
		_enterpriseService = enterpriseService ?? throw new ArgumentNullException(nameof(enterpriseService));
		_refreshPeriod = refreshPeriod;
		_lifetime = new CancellationTokenSource();
		_timer = new Timer(OnTick, this, TimeSpan.Zero, refreshPeriod);
		_connectedClients = new AdvancedObservableCollection<ConnectedClientDescription>();
		ConnectedClients = new ReadOnlyObservableCollection<ConnectedClientDescription>(_connectedClients);
	}

	public void Dispose()
	{
		// Only the first call gets 0 back, so a second Dispose does nothing.
		if (Interlocked.Exchange(ref _disposed, 1) != 0)
			return;

		// Cancelling before disposal stops a fetch that is waiting on the linked token.
		_lifetime.Cancel();
		_timer.Dispose();
		_lifetime.Dispose();
	}

	private async void OnTick(object? state)
	{
		// If the Inn does not parse, every tick reports the same error and fetches nothing.
		if (!VideoServerId.TryCreate(_server.Settings.Inn, out VideoServerId? serverId))
		{
			SetError(string.Format(Localization.InnParseErrorMessage, _server.Settings.Inn));
			return;
		}

		IReadOnlyList<ConnectedClientInfo> clients;
		IReadOnlyDictionary<uint, string>? matchedUserIdAndName;
		CancellationToken lifetimeToken;
		// Reading Token after Dispose throws ObjectDisposedException, so a tick that fires after
		// disposal ends quietly.
		try
		{
			lifetimeToken = _lifetime.Token;
		}
		catch (ObjectDisposedException)
		{
			return;
		}
		// The timeout equals the refresh period and is linked with the lifetime token, so either
		// one cancels both awaits below.
		using (CancellationTokenSource timeout = new CancellationTokenSource(_refreshPeriod))
		{
			using (CancellationTokenSource combined = CancellationTokenSource.CreateLinkedTokenSource(timeout.Token, lifetimeToken))
			{
				try
				{
					clients = await _server.GetConnectedClientsAsync(combined.Token);

					// Only external clients' IDs are sent, once each; for example, external IDs 5,
					// 5 and 7 become {5, 7}.
					IEnumerable<uint> controlUserIds = clients.Where(x => x.IsExternal).Select(x => (uint)x.UserID).Distinct();
					EnterpriseResponse<IReadOnlyDictionary<uint, string>> matchIdsResult = await _enterpriseService.MatchInternalIdAsync(serverId, controlUserIds, combined.Token);
					matchedUserIdAndName = matchIdsResult.Response;
					// Assigned on the thread where the await resumes, not through the dispatcher
					// as Error is.
					ErrorsEnterpriseMatchInternalId = matchIdsResult.Errors;
				}
				catch (Exception ex)
				{
					SetError(ex.Message);
					return;
				}
			}
		}

		if (_dispatcherService != null)
			_dispatcherService.BeginInvokeIfRequired(Update, clients, matchedUserIdAndName);
		else
			Update(clients, matchedUserIdAndName);
	}

	private void Update(IReadOnlyList<ConnectedClientInfo> clients, IReadOnlyDictionary<uint, string>? matchedUserIdAndName)
	{
		// A successful poll clears the error left by an earlier failed one.
		Error = null;

		// Only enabled users supply logins, so the client of a disabled user is grouped by its
		// numeric ID.
		TelreRexUser[] enabledUsers = _server.Security.Users.Where(u => u.IsEnabled).ToArray();

		var clientsWithName = clients.Select(clientInfo => new
		{
			Client = clientInfo,
			User = enabledUsers.FirstOrDefault(u => u.ID == clientInfo.UserID)
		});

		List<ConnectedClientDescription> connected = new List<ConnectedClientDescription>(clients.Count);
		// Groups are keyed by login, or by the user ID as text when there is no matching enabled
		// user, and sorted by that key.
		foreach (var group in clientsWithName.GroupBy(item => item.User?.Login
			?? item.Client.UserID.ToString()).OrderBy(g => g.Key))
		{
			foreach (var byIp in group.GroupBy(clientWithName => clientWithName.Client.HostIP))
			{
				// Ordered by the last decimal digit of the port; for example, ports 7012 and 7001
				// give keys 2 and 1, so 7001 comes first.
				foreach (var client in byIp.OrderBy(clientWithName => clientWithName.Client.Port % 10))
				{
					ConnectedClientInfo clientInfo = client.Client;

					string? matchingEnterpriseName = null;
					if (matchedUserIdAndName != null)
						matchedUserIdAndName.TryGetValue((uint)clientInfo.UserID, out matchingEnterpriseName);

					// The address is built from the bytes BitConverter produces for HostIP, in the
					// machine's byte order.
					connected.Add(new ConnectedClientDescription(
						GetUserName(client.User, clientInfo.IsExternal, matchingEnterpriseName),
						new IPAddress(BitConverter.GetBytes(clientInfo.HostIP)),
						clientInfo.Port,
						clientInfo.ConnectedInterface,
						clientInfo.IsPlayer,
						clientInfo.IsNotificationSubscribed));
				}
			}
		}
		// The collection is replaced in a single call instead of being edited item by item.
		_connectedClients.SetItems(connected);
	}

	/// <summary>
	/// An enterprise name comes first; otherwise external users get a fixed label, and others get
	/// their login or "?" when there is no user.
	/// </summary>
	private static string GetUserName(TelreRexUser? user, bool isExternal, string? matchingEnterpriseName)
	{
		if (matchingEnterpriseName != null)
			return matchingEnterpriseName;
		return isExternal ? "Внешний пользователь" : user == null ? "?" : user.Login;
	}

	/// <summary>
	/// Marshals the message to the dispatcher so Error is changed there, since ticks run on timer
	/// threads.
	/// </summary>
	private void SetError(string error)
	{
		if (_dispatcherService != null)
			_dispatcherService.BeginInvokeIfRequired((string msg) => Error = msg, error);
		else
			Error = error;
	}
}
