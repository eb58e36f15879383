/*
 * Shared base for configurable servers: it holds change-notifying connection properties and three
 * warning lists. The warning lists use one lock object, and a combined Warnings view is built from
 * them. Connecting, disconnecting and moving the connection point are left to derived classes.
 * Dispose simply calls Disconnect.
 */
using Catel;
using Catel.Diagnostics;
using TelreRex.UICommon.Collections;

namespace TelreRex.Configurator.SDK.Models.Servers;

public abstract class ServerBase : NotifyObject, IServer, IDisposable
{
	private int _timeToReconnect;
	private InvalidConfigurationContext? _invalidConfigurationContext;
	protected readonly AdvancedObservableCollection<string> _commonWarnings;
	protected readonly AdvancedObservableCollection<string> _ethernetWarnings;
	protected readonly AdvancedObservableCollection<string> _disksWarnings;
	protected readonly AggregatingObservableCollection<string> _warnings;
	/// <summary>
	/// The single lock shared by all three warning lists and the combined view, so they are locked
	/// as one.
	/// </summary>
	protected readonly object _warningsSyncRoot;
	private bool _ignoreServerStateChanging;
	private ServerState _serverState;
	private string _host;
	private uint _port;
	private string? _name;
	private bool _noNet;
	private Version? _displayVersion;
	private bool _isRootHasDefaultPassword;
	private Credential _credentials;

	public abstract event Action Connected;

	public abstract event Action Disconnected;

	public string? Name
	{
		get { return _name; }
		set { SetProperty(ref _name, value); }
	}

	public bool NoNet
	{
		get => _noNet;
		protected set => SetProperty(ref _noNet, value);
	}

	public Version? DisplayVersion
	{
		get { return _displayVersion; }
		protected set { SetProperty(ref _displayVersion, value); }
	}

	public int TimeToReconnect
	{
		get { return _timeToReconnect; }
		set { SetProperty(ref _timeToReconnect, value); }
	}

	public InvalidConfigurationContext? InvalidConfigurationContext 
	{
		get { return _invalidConfigurationContext; }
		protected set 
		{
			SetProperty(ref _invalidConfigurationContext, value); 
		}
	}

	public ReadOnlySyncObservableCollection<string> CommonWarnings { get; }

	public ReadOnlySyncObservableCollection<string> EthernetWarnings { get; }

	public ReadOnlySyncObservableCollection<string> DisksWarnings { get; }

	public ReadOnlySyncObservableCollection<string> Warnings { get; }

	protected IDisposable IgnoreServerStateChanging()
	{
		// Sets the flag when the token is created and clears it when the token is disposed. It is
		// a plain bool, not a count, so disposing a nested token ends suppression for the outer
		// one too.
		return new DisposableToken<ServerBase>(this, t => t.Instance._ignoreServerStateChanging = true, t => t.Instance._ignoreServerStateChanging = false);
	}

	public ServerState ServerState
	{
		get { return _serverState; }
		protected set
		{
			// While suppression is active, assigned values are dropped, not deferred.
			if (!_ignoreServerStateChanging)
			{
				// Change notification is raised only when the state actually differs.
				if (value != _serverState)
				{
					_serverState = value;
					OnPropertyChanged("ServerState");
				}
			}
		}
	}

	public string Host
	{
		get { return _host; }
		protected set { SetProperty(ref _host, value); }
	}

	public uint Port
	{
		get { return _port; }
		protected set { SetProperty(ref _port, value); }
	}

	public bool IsRootHasDefaultPassword
	{
		get => _isRootHasDefaultPassword;
		protected set => SetProperty(ref _isRootHasDefaultPassword, value);
	}

	public Credential Credentials
	{
		get => _credentials;
		set => SetProperty(ref _credentials, value);
	}

	protected ServerBase(ServerHostInfo serverHostInfo)
	{
		// The lock object is created first because each collection below receives it.
		_warningsSyncRoot = new object();
		if (serverHostInfo is null)
			throw new ArgumentNullException(nameof(serverHostInfo));

		// A null Host throws an ArgumentNullException whose parameter name is "Host".
		Host = serverHostInfo.Host ?? throw new ArgumentNullException("Host");
		Port = serverHostInfo.Port;;
		this.ServerState = ServerState.Disconnected;

		_commonWarnings = new AdvancedObservableCollection<string>(_warningsSyncRoot);
		CommonWarnings = new ReadOnlySyncObservableCollection<string>(_commonWarnings, _commonWarnings.SyncRoot);
		_ethernetWarnings = new AdvancedObservableCollection<string>(_warningsSyncRoot);
		EthernetWarnings = new ReadOnlySyncObservableCollection<string>(_ethernetWarnings, _ethernetWarnings.SyncRoot);
		_disksWarnings = new AdvancedObservableCollection<string>(_warningsSyncRoot);
		DisksWarnings = new ReadOnlySyncObservableCollection<string>(_disksWarnings, _disksWarnings.SyncRoot);

		// The combined view is built from the ethernet, disk and common lists, in that order.
		_warnings = new AggregatingObservableCollection<string>(EthernetWarnings, DisksWarnings, CommonWarnings);
		Warnings = new ReadOnlySyncObservableCollection<string>(_warnings, _warningsSyncRoot);
	}

	public override string ToString()
	{
		// For example, Name null, Host "srv" and Port 80 give "(srv:80)".
		return $"{Name}({Host}:{Port})";
	}

	public virtual void Dispose()
	{
		Disconnect();
	}

	public abstract Task ConnectAsync(CancellationToken cancellationToken);

	public abstract void Disconnect();

	public abstract void ChangeConnectionPoint(string newHost, uint newPort);
}
