using System;
using System.ComponentModel;
using System.Threading;
using TelreRex.Client.SDK;
using TelreRex.Settings;

namespace TelreRex.IntegrationV1.Channel;

/// <summary>
/// Keeps a local copy of the channel's icon settings in step with server-side changes and raises
/// AppearanceChanged whenever the watcher reports one.
/// </summary>
public class ChannelAppearanceManager : IChannelAppearanceManager, IDisposable
{
	private readonly TelreRexChannel _channel;
	private readonly Action<string>? _log;
	private readonly UserIconSettings _settings;
	private readonly IPropertyWatcher _watcher;

	/// <inheritdoc />
	public event EventHandler<ChannelAppearance>? AppearanceChanged;

	// The interface's availability half, which nothing calls: the server keeps the icon alone.
	public AvailabilityAppearanceDescription AvailabilityAppearance => AvailabilityAppearanceDescription.Available;
	public bool HasChannelVisibility => true;
	public bool IsOnlyBackupStreamAvailable => false;
	public Task SwitchToCompatModeIfNeeded(CancellationToken cancellationToken) => Task.CompletedTask;
	public Task ShowText(uint seconds, string text, ChannelPlacement placement, ChannelColor color) => throw new NotSupportedException();

	public ChannelAppearanceManager(TelreRexChannel channel, Action<string>? log)
	{
		_channel = channel ?? throw new ArgumentNullException(nameof(channel));
		_log = log;

		_settings = new UserIconSettings(_channel);

		_watcher = UserIconSettings.CreateWatcher(_channel);
		_watcher.PropertyChanged += Watcher_PropertyChanged;
	}

	private void Watcher_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		// Only notifications whose sender is a TelreRexChannel are handled; any other sender is
		// ignored.
		if (sender is not TelreRexChannel channel)
			return;

		// Values are re-read from the sender and copied onto the existing settings object, so the
		// instance that SetAppearance applies stays the same.
		var settings = new UserIconSettings(channel);
		_settings.Color = settings.Color;
		_settings.IconIndex = settings.IconIndex;

		AppearanceChanged?.Invoke(this, GetAppearance());
	}

	/// <inheritdoc />
	public ChannelAppearance GetAppearance()
	{
		return new ChannelAppearance(_settings.Color, _settings.IconIndex);
	}

	/// <inheritdoc />
	public async void SetAppearance(ChannelAppearance appearance)
	{
		try
		{
			// The icon index is set before the colour, and both are applied together in one server
			// call.
			_settings.IconIndex = ChannelIconFactory.GetIndex(appearance.Icon);
			_settings.Color = appearance.Color;

			await _channel.Server.ApplySettingsAsync<UserIconSettings>(_settings, null, false, CancellationToken.None).ConfigureAwait(false);
		}
		catch (Exception e)
		{
			_log?.Invoke(e.Message);
			// The exception is logged and then rethrown to the caller's context: the client calls this
			// from the UI thread, whose exception handler logs it too and goes on.
			throw;
		}
	}

	/// <inheritdoc />
	public void ResetAppearance()
	{
		// Transparent with an index of -1 is what this class passes as the reset appearance.
		SetAppearance(new ChannelAppearance(System.Drawing.Color.Transparent, -1));
	}

	public void Dispose()
	{
		_watcher.PropertyChanged -= Watcher_PropertyChanged;
		_watcher.Dispose();
	}
}
