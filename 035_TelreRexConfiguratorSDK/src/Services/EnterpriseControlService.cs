/*
 * Keeps a connection to an Enterprise server over HTTP and reports its state. Connect stores the
 * host, port and credentials and starts a timer that fires at once and then every five seconds;
 * each tick calls EnsureConnected, which builds and logs in the SDK service when there is none
 * yet, and then pings the version API. State changes go through SetState, which raises
 * ConnectionStateChanged only when the state differs. Disconnect disposes the timer and the
 * service and clears the stored data, while Dispose also cancels the lifetime token passed to the
 * SDK calls. MatchInternalIdAsync reuses EnsureConnected and returns an empty response when no
 * connection can be made.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK;
using static TelreRex.Enterprise.SDK.API.AuthenticationApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Services;

public class EnterpriseConnectionStateChangedEventArgs : EventArgs
{
	public EnterpriseConnectionStateChangedEventArgs(EnterpriseConnectionState connectionEnterpriseConnectionState, string? errorMessage)
	{
		ConnectionEnterpriseConnectionState = connectionEnterpriseConnectionState;
		ErrorMessage = errorMessage;
	}

	public EnterpriseConnectionState ConnectionEnterpriseConnectionState { get; }

	public string? ErrorMessage { get; }
}

public class EnterpriseResponse<T>
{
	public EnterpriseResponse(T? response, IReadOnlyList<string>? errors)
	{
		Response = response;
		Errors = errors!;
	}

	/// <summary>
	/// When TryGetResult fails, Response becomes default and the parsed errors are used, with an
	/// empty list when none come back.
	/// </summary>
	public EnterpriseResponse(Enterprise.SDK.Core.WebRequiredResult<T> response) : this(response.TryGetResult(out var parsedResponse, out var parsedErrors) ? parsedResponse : default, parsedErrors ?? Array.Empty<string>())
	{
	}

	public T? Response { get; }

	public IReadOnlyList<string> Errors { get; }

	public static EnterpriseResponse<T> Empty()
	{
		return new EnterpriseResponse<T>(default, Array.Empty<string>());
	}
}

public class EnterpriseControlService : IEnterpriseControlService
{
	/// <summary>
	/// Cancelled only in Dispose; its token goes to the version check and, linked with the caller's
	/// token, to MatchInternalIdAsync.
	/// </summary>
	private readonly CancellationTokenSource _lifetime = new();

	private static readonly TimeSpan CheckConnectionPeriod = TimeSpan.FromSeconds(5);

	public EnterpriseControlService()
	{
		Logger = new Logger<EnterpriseControlService>(new LoggerFactory());
	}

	private string Host { get; set; } = string.Empty;

	private int Port { get; set; }

	private string Login { get; set; } = string.Empty;

	private string Password { get; set; } = string.Empty;

	private ILogger Logger { get; }

	/// <summary>
	/// SDK сервис взаимодействия с Enterpise сервером
	/// </summary>
	private Enterprise.SDK.EnterpriseServiceHttp? Service { get; set; }

	private bool ConnectionRequired { get; set; } = false;

	private Timer? ServiceCheckConnectionTimer { get; set; }

	public void Connect(string host, int port, string login, string password)
	{
		Host = host;
		Port = port;
		Login = login;
		Password = password;

		ConnectionRequired = true;
		// A zero due time runs the first check right away on a thread pool thread instead of
		// waiting one period.
		ServiceCheckConnectionTimer = new Timer(ServiceCheckConnection, null, TimeSpan.Zero, CheckConnectionPeriod);
	}

	public void Dispose()
	{
		// A second Dispose sees the already cancelled token and returns, so Disconnect and the
		// token source's Dispose run once.
		if (_lifetime.IsCancellationRequested)
		{
			return;
		}
		_lifetime.Cancel();
		Disconnect();
		_lifetime.Dispose();
	}

	/// <summary>
	/// Timer callback, so it has no caller to return to; results reach the outside only through
	/// SetState and the event.
	/// </summary>
	private async void ServiceCheckConnection(object? state)
	{
		// Раз в 5 секунд проверяем соединение с enterprise

		if (!await EnsureConnected())
		{
			return;
		}

		var response = await Service!.VersionInfoApi.GetVersionInfo(_lifetime.Token);
		
		if (response.Success)
		{
			SetState(EnterpriseConnectionState.Connected);
			return;
		}

		// Errors are joined with a space after each one, so ["a", "b"] becomes "a b ".
		var errors = response.Errors
			.Aggregate(new StringBuilder(), (builder, s) => builder.Append(s).Append(' '))
			.ToString();

		SetState(EnterpriseConnectionState.CannotConnect, errors);
	}

	/// <summary>
	/// метод вызывается при обращении к SDK для совершения действия за пределами сервиса 
	/// может вернуть IsConnected state false если соединиться не удалось 
	/// </summary>
	private async Task<bool> EnsureConnected()
	{
		// An existing service counts as connected without a new check; a dropped link shows up
		// only through the version call in the timer tick.
		if (Service is not null)
		{
			return true;
		}

		// Before Connect or after Disconnect no connection is attempted.
		if (!ConnectionRequired)
		{
			return false;
		}

		// Uri.CheckHostName returns Unknown for text that is neither a valid DNS name nor an IP
		// address, such as a host with a space in it.
		if (string.IsNullOrWhiteSpace(Host) || Uri.CheckHostName(Host) == UriHostNameType.Unknown ||
			 Port <= 0 || Logger is null)
		{
			SetState(EnterpriseConnectionState.CannotConnect,
			  Localization.EnterpriseError_BadConnectionData);
			return false;
		}

		var builder = new UriBuilder
		{
			Scheme = "http",
			Host = Host,
			Port = Port
		};

		var credentials = new Credentials(Login, Password);
		if (!EnterpriseServiceHttp.TryCreateWithJWTAuthentication(builder.Uri, Logger, out var serviceHttp))
		{
			SetState(EnterpriseConnectionState.CannotConnect,
			  Localization.EnterpriseError_CannotCreateJwtToken);
			return false;
		}

		// Login runs with CancellationToken.None, so Dispose does not cancel a login in progress.
		var response = await serviceHttp.AuthenticationApi.LoginAsync(credentials,
			 new Reporter(Logger), CancellationToken.None);

		if (!response.Success)
		{
			var errors = response.Errors
				.Aggregate(new StringBuilder(), (builder, s) => builder.Append(s).Append(' '))
				.ToString();
			Logger.LogError(errors);
			// The failed service is disposed and Service stays null, so the next tick repeats the
			// whole creation and login.
			serviceHttp.Dispose();
			SetState(EnterpriseConnectionState.CannotConnect, errors);
			return false;
		}

		Service = serviceHttp;
		SetState(EnterpriseConnectionState.Connected);
		return true;
	}
	public void Disconnect()
	{
		// Returns early when already disconnected with no timer running.
		if (ConnectionState == EnterpriseConnectionState.DisconnectedByUser && ServiceCheckConnectionTimer is null)
		{
			return;
		}

		ServiceCheckConnectionTimer?.Dispose();
		ServiceCheckConnectionTimer = null;

		Service?.Dispose();
		Service = null;

		Host = string.Empty;
		// Port is reset to 8001, not to zero.
		Port = 8001;
		Login = string.Empty;
		Password = string.Empty;
		ConnectionRequired = false;

		SetState(EnterpriseConnectionState.DisconnectedByUser);
	}

	/// <summary>
	/// Отображает ид пользователя в конфигураторе с id пользоателя на ентерпрайсе
	/// </summary>
	/// <param name="internalUserIds">Ид пользователя на видеосервере</param>
	/// <param name="cancellationToken">CancellationToken</param>
	/// <returns>
	/// <br/><see cref="IReadOnlyDictionary{TKey,TValue}"/> TKey - id пользователя на видеосервере, 
	/// TValue - id пользователя на ентерпрайсе в виде строки
	/// </returns>
	public async Task<EnterpriseResponse<IReadOnlyDictionary<uint, string>>> MatchInternalIdAsync(VideoServerId serverId, IEnumerable<uint> internalUserIds,
	  CancellationToken cancellationToken)
	{
		if (!await EnsureConnected())
		{
			return EnterpriseResponse<IReadOnlyDictionary<uint, string>>.Empty();
		}

		// The linked source lets either the caller or Dispose cancel the request.
		using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, cancellationToken);
		return new EnterpriseResponse<IReadOnlyDictionary<uint, string>>(await Service!.UsersApi.MatchInternalIdAsync(serverId, internalUserIds,
		  combined.Token));
	}

	private void SetState(EnterpriseConnectionState state, string? errorMessage = null)
	{
		// The state is stored even when unchanged, but the event is skipped then, so a second
		// CannotConnect with different errors raises no event.
		var prev = ConnectionState;
		ConnectionState = state;
		if (prev == state)
		{
			return;
		}
		var stateEventArgs = new EnterpriseConnectionStateChangedEventArgs(ConnectionState, errorMessage);
		ConnectionStateChanged?.Invoke(this, stateEventArgs);
	}

	public event EventHandler<EnterpriseConnectionStateChangedEventArgs>? ConnectionStateChanged;

	public EnterpriseConnectionState ConnectionState { get; private set; } = EnterpriseConnectionState.DisconnectedByUser;

	/// <summary>
	/// Sends token errors from the SDK to the logger, filling the localized templates with the
	/// exception message.
	/// </summary>
	private class Reporter : IReporter
	{
		private readonly ILogger _logger;

		public Reporter(ILogger logger)
		{
			_logger = logger;
		}

		public void ParseTokenError(Exception exception)
		{
			var message = string.Format(Localization.EnterpriseError_ErrorReadAuthToken, exception.Message);
			_logger.LogError(exception, message);
		}

		public void RefreshTokenError(Exception exception)
		{
			var message = string.Format(Localization.EnterpriseError_ErrorGetAuthToken, exception.Message);
			_logger.LogError(exception, message);
		}
	}
}
