/*
 * Keeps the user's choice of gamepad. It loads a settings section when built, reconnects the saved
 * device when its ID is set, and serializes the section back whenever the settings storage raises
 * BeforeSave. The device integration is the first type found that implements IGamePadIntegration;
 * it is registered as a singleton and resolved once, the first time it is needed. Changes to
 * SelectedJoystick and UseDifferentZoomAxis pass through OnPropertyChanged. That method updates
 * the settings section, pushes the zoom flag to the joystick and disposes the joystick being
 * replaced.
 */
using System;

using Catel.IoC;

using Microsoft.Extensions.Logging;

using TelreRex.Client.Helpers;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;
using TelreRex.Logging;

using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.GamePad;

internal class GamePadService : NotifyObject, IGamePadService
{
	public const string LoggerName = "GamePad";
	private IJoystick _selectedJoystick;

	private IGamePadIntegration _integration;
	private IJoystick _lastSelectedJoystick;
	private readonly ILogger _logger;
	private bool _allowFocusControl;
	private bool _useDifferentZoomAxis;

	/// <inheritdoc />
	public IJoystick SelectedJoystick
	{
		get => _selectedJoystick;
		private set => SetProperty(ref _selectedJoystick, value);
	}

	/// <inheritdoc />
	public bool AllowFocusControl
	{
		get => _allowFocusControl;
		set => SetProperty(ref _allowFocusControl, value);
	}

	/// <inheritdoc />
	bool IGamePadService.GamePadDebugMode
	{
		// Until an integration is loaded, debug mode reads false and writes are ignored.
		get => _integration?.DebugGamePadMode ?? false;
		set
		{
			if (_integration != null)
			{
				_integration.DebugGamePadMode = value;
			}
		}
	}

	public bool UseDifferentZoomAxis
	{
		get => _useDifferentZoomAxis;
		set => SetProperty(ref _useDifferentZoomAxis, value);
	}

	private IUserSettingsStorage SettingsStorage { get; }
	private GamePadSettingsSection GamePadSettingsSection { get; }

	public GamePadService(ILoggerFactory loggerFactory, IUserSettingsStorage settingsStorage)
	{
		SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
		_logger = loggerFactory.CreateLogger(LoggerName);
		GamePadSettingsSection = LoadSettings();
		if (GamePadSettingsSection.SelectedGamePadID != Guid.Empty)
		{
			// Reconnecting loads the integration here, so a missing or failing integration makes
			// the constructor throw. A saved device that can no longer be found is only logged.
			TryConnectDeviceAsync();
		}

		UseDifferentZoomAxis = GamePadSettingsSection.UseDifferentZoomAxis;
		SettingsStorage.BeforeSave += Settings_BeforeSave;
	}

	public void Dispose()
	{
		SettingsStorage.BeforeSave -= Settings_BeforeSave;
		_integration?.Dispose();
		SelectedJoystick?.Dispose();
	}

	/// <inheritdoc />
	public IReadOnlyList<IGamePadMarker> GetDevices()
	{
		LoadIntegrationIfNeed();
		return GetIntegrationsDevices();
	}

	/// <inheritdoc />
	public void ConnectDevice(IGamePadMarker marker)
	{
		LoadIntegrationIfNeed();
		// The integration is loaded first, so this throws when none can be created. When the
		// integration returns null, the selection becomes null and no zoom setting is applied.
		SelectedJoystick = _integration.ConnectJoystick(marker, 50);
		if (SelectedJoystick != null)
		{
			SelectedJoystick.UseDifferentZoomAxis = UseDifferentZoomAxis;
		}
	}

	/// <inheritdoc />
	public void DisconnectCurrentDevice()
	{
		// Setting null runs the SelectedJoystick branch of OnPropertyChanged, which stores an
		// empty ID and disposes the joystick that was selected.
		SelectedJoystick = null;
	}

	protected override void OnPropertyChanged(string propertyName)
	{
		if (propertyName == nameof(SelectedJoystick))
		{
			Guid deviceId = SelectedJoystick?.Id ?? Guid.Empty;
			GamePadSettingsSection.SelectedGamePadID = deviceId;
			// _lastSelectedJoystick holds the previous selection so it can be disposed when
			// replaced; Dispose handles the current one separately.
			_lastSelectedJoystick?.Dispose();
			_lastSelectedJoystick = SelectedJoystick;
		}
		else if (propertyName == nameof(UseDifferentZoomAxis))
		{
			GamePadSettingsSection.UseDifferentZoomAxis = UseDifferentZoomAxis;
			if (SelectedJoystick != null)
			{
				SelectedJoystick.UseDifferentZoomAxis = UseDifferentZoomAxis;
			}
		}

		base.OnPropertyChanged(propertyName);
	}

	private GamePadSettingsSection LoadSettings()
	{
		// The logger name doubles as the settings key, and the factory supplies a new default
		// section.
		return SettingsStorage.Deserialize(LoggerName, () => new GamePadSettingsSection());
	}

	#region Connecting joystick

	private void TryConnectDeviceAsync()
	{
		LoadIntegrationIfNeed();
		var deviceId = GamePadSettingsSection.SelectedGamePadID;
		var device = _integration?.FindByDeviceId(deviceId);
		if (device == null)
		{
			_logger.Error($"Joystick '{deviceId}' not found");
			return;
		}
		ConnectDevice(device);
	}
	#endregion

	#region Save to settings

	private void SaveSettings()
	{
		SettingsStorage.Serialize(GamePadSettingsSection, LoggerName);
	}

	private void Settings_BeforeSave(object sender, EventArgs e)
	{
		SaveSettings();
	}

	#endregion

	#region Integration

	private IReadOnlyList<IGamePadMarker> GetIntegrationsDevices()
	{
		return _integration.GetConnectedDevices();
	}

	private void LoadIntegrationIfNeed()
	{
		if (_integration != null) return;
		_logger.Info("Start loading GamePads integration");
		try
		{
			_integration = LoadIntegration();
		}
		catch (Exception e)
		{
			_logger.Error(e, "Loading GamePads integration failure");
			throw;
		}
	}

	private IGamePadIntegration LoadIntegration()
	{
		// When several implementations exist, only the first one returned by the scan is used.
		var type = AssemblyHelper.GetAllImplementingInterface<IGamePadIntegration>().FirstOrDefault();
		if (type == null)
		{
			throw new Exception("GamePads integrations not found");
		}

		var service = this.GetServiceLocator();
		service.RegisterType(typeof(IGamePadIntegration), type, null, Catel.IoC.RegistrationType.Singleton);
		var gamePadIntegration = service.ResolveType(typeof(IGamePadIntegration)) as IGamePadIntegration;
		if (gamePadIntegration == null)
		{
			throw new Exception("Instantiate the GamePads integration system failure");
		}
		return gamePadIntegration;
	}

	#endregion
}
