using System.Net;
using System.Xml;
using Onvif.Services;
using TelreRex.Settings.Onvif;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

/// <summary>
/// One preset tour of an ONVIF camera: its name and positions are edited on a copy of the tour read
/// from the camera, and each call opens its own connection to the camera at the given point.
/// </summary>
public class OnvifCameraPresetTourSettings : NotifyObject, IDisposable
{
	private readonly TelreRexChannel _channel;
	private readonly OnvifConnectionPointSettings _connectionPoint;
	private PresetTourSettings _settingsOriginal;
	private PresetTourSettings _settingsActual;
	private string _name;
	private bool _hasUnsavedChanges;
	private IReadOnlyList<OnvifCameraPresetTourPositionSettings> _positions;

	private OnvifCameraPresetTourSettings(TelreRexChannel channel, OnvifConnectionPointSettings connectionPoint, PresetTourSettings settings)
	{
		_channel = channel;
		_connectionPoint = connectionPoint;
		InitFrom(settings);
	}

	public string Token => _settingsOriginal.Token;

	public string Name
	{
		get => _name;
		set
		{
			if (SetProperty(ref _name, value))
			{
				_settingsActual.Tour.Name = value;
				CheckForUnsavedChanges();
			}
		}
	}

	public IReadOnlyList<OnvifCameraPresetTourPositionSettings> Positions
	{
		get => _positions;
		private set => SetProperty(ref _positions, value);
	}

	public bool HasUnsavedChanges
	{
		get => _hasUnsavedChanges;
		private set => SetProperty(ref _hasUnsavedChanges, value);
	}

	/// <summary>
	/// An xs:duration such as PT10S; null when absent or not a duration.
	/// </summary>
	public static TimeSpan? ParseDuration(string? duration)
	{
		if (string.IsNullOrEmpty(duration))
			return null;
		try
		{
			return XmlConvert.ToTimeSpan(duration);
		}
		catch (FormatException)
		{
			return null;
		}
	}

	public static Task<OnvifCameraPresetTourSettings[]> CreateAsync(TelreRexChannel channel, OnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken)
		=> DoAsync(channel, connectionPoint, trace, async configurator =>
			(await configurator.GetPresetToursAsync(cancellationToken).ConfigureAwait(false))
				.Select(tour => new OnvifCameraPresetTourSettings(channel, connectionPoint, tour))
				.ToArray());

	/// <summary>
	/// Has the camera make a new, empty tour.
	/// </summary>
	public static Task<OnvifCameraPresetTourSettings> CreateNewAsync(TelreRexChannel channel, OnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken)
		=> DoAsync(channel, connectionPoint, trace, async configurator =>
			new OnvifCameraPresetTourSettings(channel, connectionPoint,
				await configurator.CreateNewPresetTourSettingsAsync(cancellationToken).ConfigureAwait(false)));

	/// <summary>
	/// Writes the edited tour, with its positions' current values, and shows what the camera kept.
	/// </summary>
	public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken)
	{
		_settingsActual.Tour.TourSpot = Positions.Select(position => position.GetInternalSpot()).ToArray();
		var saved = await DoAsync(_channel, _connectionPoint, trace,
			configurator => configurator.ModifyPresetTourSettingsAsync(_settingsActual, cancellationToken)).ConfigureAwait(false);
		InitFrom(saved);
	}

	public Task RemoveAsync(Action<string> trace, CancellationToken cancellationToken)
		=> DoAsync(_channel, _connectionPoint, trace, async configurator =>
		{
			await configurator.RemovePresetTourSettingsAsync(_settingsActual, cancellationToken).ConfigureAwait(false);
			return true;
		});

	public void Dispose()
	{
		foreach (var position in Positions)
			position.PropertyChanged -= PositionOnPropertyChanged;
	}

	private void InitFrom(PresetTourSettings settings)
	{
		if (_positions != null)
			Dispose();
		_settingsOriginal = settings;
		_settingsActual = settings.Clone();
		_name = _settingsActual.Tour.Name;
		var originalSpots = _settingsOriginal.Tour.TourSpot ?? Array.Empty<PTZPresetTourSpot>();
		var actualSpots = _settingsActual.Tour.TourSpot ?? Array.Empty<PTZPresetTourSpot>();
		Positions = actualSpots
			.Select((spot, i) => OnvifCameraPresetTourPositionSettings.CreateFrom(originalSpots[i], spot, settings.Options))
			.ToArray();
		foreach (var position in Positions)
			position.PropertyChanged += PositionOnPropertyChanged;
		OnPropertyChanged(nameof(Name));
		HasUnsavedChanges = false;
	}

	private void PositionOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(OnvifCameraPresetTourPositionSettings.HasUnsavedChanges))
			CheckForUnsavedChanges();
	}

	private void CheckForUnsavedChanges()
		=> HasUnsavedChanges = _name != _settingsOriginal.Tour.Name || Positions.Any(position => position.HasUnsavedChanges);

	private static async Task<T> DoAsync<T>(TelreRexChannel channel, OnvifConnectionPointSettings connectionPoint, Action<string> trace,
		Func<OnvifCameraConfigurator, Task<T>> request)
	{
		var uri = new UriBuilder { Host = connectionPoint.IP, Port = connectionPoint.PortOnvif ?? 80 }.Uri;
		using var configurator = new OnvifCameraConfigurator(channel, uri, new NetworkCredential(connectionPoint.Login, connectionPoint.Password), trace);
		try
		{
			return await request(configurator).ConfigureAwait(false);
		}
		catch (global::Onvif.OnvifCameraException ex)
		{
			throw OnvifExceptionsTranslator.Translate(ex);
		}
	}
}
