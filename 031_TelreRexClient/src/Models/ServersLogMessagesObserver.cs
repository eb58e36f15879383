/*
 * Turns log messages raised by servers into application event-log entries. It listens to a server
 * only while that server can read logs and its configuration has the LoggingSystemEventsAdd flag.
 * Subscriptions live in a concurrent dictionary keyed by source, and are added or removed as
 * server properties change (through the collection wrapper) and as the filter configuration
 * changes. Each incoming message is described asynchronously by the nested DescriptionBuilder,
 * which may query a recorder for disk model names, and a non-empty description becomes a
 * ServerAppEvent or UserEventAppEvent passed to the events log.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using TelreRex.Client.SDK;
using TelreRex.Common;
using TelreRex.UICommon;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.Helpers;
using JetBrains.Annotations;

namespace TelreRex.Client.Models
{
public sealed class ServersLogMessagesObserver : IDisposable
{
	/// <summary>
	/// channelsProvider is only checked, not stored, because it is needed solely to build the
	/// description builder. Servers already present are subscribed before the property-change and
	/// filter handlers are hooked, so those handlers only deal with later changes.
	/// </summary>
	public ServersLogMessagesObserver([NotNull] IServerProvider serverProvider, [NotNull] IChannelsProvider channelsProvider, [NotNull] IAppEventsLog eventsLog, [NotNull] IAppEventsLogConfiguration configuration)
	{
		if (channelsProvider is null) {
			throw new ArgumentNullException(nameof(channelsProvider));
		}
		_serverProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
		_eventsLog = eventsLog ?? throw new ArgumentNullException(nameof(eventsLog));
		_configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
		// The macros lambda looks the server up by marker each time it runs, so it uses the server
		// present when a description is built, not the one present at construction.
		_descriptionBuilder = new DescriptionBuilder(serverProvider.FindServer, channelsProvider.FindAnyChannel, marker => AutomationHelper.GetMacrosListSafeAndWithUIThreadBlocking(_serverProvider.FindServer(marker)));
		SubscribeTo(_serverProvider.Servers.OfType<ILogMessagesSource>(), _configuration);
		_serversNotifications = new ChangeNotificationWrapper(_serverProvider.Servers);
		_serversNotifications.CollectionItemPropertyChanged += ServerOnPropertyChanged;
		_configuration.FilterChanged += OnCfgChanged;
	}

	/// <summary>
	/// Event sources are detached first so no handler can add a subscription during teardown. Then
	/// _lifetime, whose Token is passed to in-flight description builds, is disposed, and every
	/// remaining subscription is disposed before the dictionary is emptied.
	/// </summary>
	public void Dispose()
	{
		_serversNotifications.CollectionItemPropertyChanged -= ServerOnPropertyChanged;
		_serversNotifications.UnsubscribeFromAllEvents();
		_configuration.FilterChanged -= OnCfgChanged;
		_lifetime.Dispose();
		foreach (var subscription in _subscriptions.Values) {
			subscription.Dispose();
		}
		_subscriptions.Clear();
	}

	private readonly IServerProvider _serverProvider;
	private readonly IAppEventsLog _eventsLog;
	private readonly IAppEventsLogConfiguration _configuration;
	private readonly DescriptionBuilder _descriptionBuilder;

	/// <summary>
	/// Holds one entry per source currently attached to. Removing an entry and disposing it is how
	/// a source is unsubscribed.
	/// </summary>
	private readonly ConcurrentDictionary<ILogMessagesSource, IDisposable> _subscriptions = new ConcurrentDictionary<ILogMessagesSource, IDisposable>();
	private readonly ChangeNotificationWrapper _serversNotifications;
	private readonly Lifetime _lifetime = new Lifetime();

	private sealed class DescriptionBuilder
	{
		public DescriptionBuilder(
			Func<Marker, IServer> findServer,
			Func<Marker, IServerChannel?> findChannel,
			Func<Marker, IReadOnlyList<IAutomationUserEvent>> getMacrosList)
		{
			_findServer = findServer;
			_builder = new ServerLogMessageDescriptionBuilder(findChannel, getMacrosList);
		}

		public async Task<string?> BuildDescriptionAsync(IServer server, LogMessage logMessage, CancellationToken cancellationToken)
		{
			var description = await BuildDescriptionInternalAsync(logMessage, cancellationToken);
			if (string.IsNullOrEmpty(description)) {
				return description;
			}
			return description;
		}

		private async Task<string?> BuildDescriptionInternalAsync(LogMessage logMessage, CancellationToken cancellationToken)
		{
			switch (logMessage) {
			case HddSataLogMessage sataLogMessage:
			{
				// SATA and SMART messages need the disk model names, which are fetched from the
				// server identified by the message Source.
				var models = await GetHddModelsList(sataLogMessage.Source, cancellationToken);
				return _builder.CaseHddSataLogMessage(sataLogMessage, models);
			}

			case HddSmartLogMessage smartLogMessage:
			{
				var models = await GetHddModelsList(smartLogMessage.Source, cancellationToken);
				return _builder.CaseHddSmartLogMessage(smartLogMessage, models);
			}

			case UnmountDiskLogMessage unmount:
				// DiskIndex is zero-based and shown one-based, so index 0 is formatted as disk 1.
				return string.Format(Localization.Global.Language.Event_UnmountDiskLogMessage, unmount.DiskIndex + 1);

			case MountDiskLogMessage mount:
				return string.Format(Localization.Global.Language.Event_MountDiskLogMessage, mount.DiskIndex + 1);

			}
			// User-action messages get the plain camera name, while all others use the variant
			// that includes the camera's current IP address.
			Func<Marker, string> getCameraName = logMessage is UserActionLogMessage ? _builder.BuildCamName : _builder.BuildCamNameWithCurrentIpAddress;
			return _builder.BuildDescription(logMessage, getCameraName);
		}

		/// <summary>
		/// Returns an empty list when the marker does not resolve to an IRecorder, or when the
		/// request throws or is cancelled. The request gets a linked token that cancels after four
		/// seconds or when the caller's token does.
		/// </summary>
		private async Task<IReadOnlyList<string>> GetHddModelsList(Marker serverMarker, CancellationToken cancellationToken)
		{
			IReadOnlyList<string> models = Array.Empty<string>();
			if (_findServer(serverMarker) is not IRecorder server) {
				return models;
			}

			try {
				using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(4)))
				using (var combined = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeout.Token)) {
					models = await server.GetDisksModelsNamesAsync(combined.Token);
				}
			}
			catch (Exception) {
				// ignored
			}
			return models;
		}

		private readonly Func<Marker, IServer> _findServer;
		private readonly ServerLogMessageDescriptionBuilder _builder;
	}

	private void SubscribeTo(IEnumerable<ILogMessagesSource> servers, IAppEventsLogConfiguration configuration)
	{
		foreach (var server in servers) {
			TrySubscribeTo(server, configuration);
		}
	}

	private void TrySubscribeTo(ILogMessagesSource server, IAppEventsLogConfiguration configuration)
	{
		// An early return here leaves any existing subscription in place. Removal happens only in
		// the property and filter handlers.
		if (!server.CanReadLogs) {
			return;
		}

		if (!configuration.ContainsFlag(server.Marker, SystemEventsFlags.LoggingSystemEventsAdd)) {
			return;
		}

		// If the source already has an entry, the update delegate returns the existing
		// subscription unchanged. Repeated calls on reconnect, flag or CanReadLogs changes
		// therefore keep the entry that is already there.
		_subscriptions.AddOrUpdate(server,
			s => new DisposableToken<ILogMessagesSource>(s,
				token => {
					token.Instance.LogMessage += OnLogMessage;
				},
				token => {
					token.Instance.LogMessage -= OnLogMessage;
				}),
			(_, previousSubscription) => previousSubscription);
	}

	private async void OnLogMessage(object? sender, LogMessage logMessage)
	{
		if (logMessage is UserActionLogMessage) {
			// AppEvent АКТИВНОСТЬ ПОЛЬЗОВАТЕЛЯ
			return;
		}

		// The cast assumes each subscribed log source is also an IServer.
		var senderServer = (IServer)sender!;
		var description = await _descriptionBuilder
			.BuildDescriptionAsync(senderServer, logMessage, _lifetime.Token)
			.ConfigureAwait(false);
		// A null or empty description drops the message without an entry.
		if (string.IsNullOrEmpty(description)) {
			return;
		}

		// Info messages become server events tagged with the sending server. UserAction messages
		// also keep the message Source, the server's marker and name, and the sender's name and
		// address. Any other type yields null.
		IAppEvent? entry = logMessage.Type switch {
			TypeOfEventMessage.Info => new ServerAppEvent(
					logMessage.Timestamp,
					senderServer.Marker,
					description,
					ServerLogMessageSeverityDetector.Detect(logMessage)),
			TypeOfEventMessage.UserAction => new UserEventAppEvent(
					logMessage.Timestamp,
					logMessage.Source,
					description,
					ServerLogMessageSeverityDetector.Detect(logMessage),
					senderServer.Marker,
					senderServer.Name,
					GetSenderName(logMessage),
					GetSenderAddress(logMessage)),
			_ => null
		};
		_eventsLog.AddEvent(entry);
	}

	/// <summary>
	/// For access-denied messages, the Host on the message is reported in place of SenderAddress.
	/// </summary>
	private static string GetSenderAddress(LogMessage logMessage)
	{
		if (logMessage is AccessDeniedLogMessage denied) {
			return denied.Host;
		}
		return logMessage.SenderAddress;
	}

	/// <summary>
	/// Surrounding quotes are stripped, so a user name stored as "operator" in quotes comes out as
	/// operator.
	/// </summary>
	private static string GetSenderName(LogMessage logMessage)
	{
		if (logMessage is AccessDeniedLogMessage denied) {
			return denied.UserName.Trim('"');
		}
		return logMessage.SenderName;
	}

	private void ServerOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
	{
		if (sender is not ILogMessagesSource server) {
			return;
		}
		switch (args.PropertyName) {
		case "ServerState":
			switch (server.ServerState) {
			case ServerState.Connected:
				// TrySubscribeTo repeats this flag check and also requires CanReadLogs.
				if (_configuration.ContainsFlag(server.Marker, SystemEventsFlags.LoggingSystemEventsAdd)) {
					TrySubscribeTo(server, _configuration);
				}
				break;
			// Disconnect disposes the subscription and drops it from the dictionary, so the next
			// Connected change creates a new one through TrySubscribeTo.
			case ServerState.Disconnected:
				if (_subscriptions.TryRemove(server, out var subscription)) {
					subscription.Dispose();
				}
				break;
			}
			break;
		case nameof(ILogMessagesSource.CanReadLogs):
			if (server.CanReadLogs) {
				TrySubscribeTo(server, _configuration);
			} else {
				if (_subscriptions.TryRemove(server, out var sub)) {
					sub.Dispose();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Returns true when any bit of flag is also set in flags.
	/// </summary>
	private bool ContainFlag(SystemEventsFlags flags, SystemEventsFlags flag)
	{
		return (flags & flag) != 0;
	}

	/// <summary>
	/// Only the LoggingSystemEventsAdd bit is considered. FlagChanged subscribes the server when
	/// that bit goes from clear to set, and Removed unsubscribes it when the bit goes from set to
	/// clear. If the bit was already set (FlagChanged) or is still set (Removed), the handler
	/// returns early.
	/// </summary>
	private void OnCfgChanged(object? sender, FilterChangedEventArgs args)
	{
		switch (args.Action) {
		case FilterChangedAction.FlagChanged:
			if (ContainFlag(args.OldFlags, SystemEventsFlags.LoggingSystemEventsAdd)) {
				return;
			}

			if (ContainFlag(args.NewFlags, SystemEventsFlags.LoggingSystemEventsAdd)) {
				if (_serverProvider.FindServer(args.Marker) is ILogMessagesSource server) {
					TrySubscribeTo(server, _configuration);
				}
			}
			break;
		case FilterChangedAction.Removed:
		{
			if (ContainFlag(args.NewFlags, SystemEventsFlags.LoggingSystemEventsAdd)) {
				return;
			}

			if (ContainFlag(args.OldFlags, SystemEventsFlags.LoggingSystemEventsAdd)) {
				if (_serverProvider.FindServer(args.Marker) is ILogMessagesSource server && _subscriptions.TryRemove(server, out var sub)) {
					sub.Dispose();
				}
			}
		}
		break;
		}
	}
}
}
