/*
 * Wraps one ONVIF preset tour spot as an editable model that raises change notifications.
 * CreateFrom looks at the spot's PresetDetail item and picks a subclass: true gives home, a
 * PTZVector gives exact, a string gives stored, and anything else gives unknown. Each edit to
 * StayTime or Speed is written straight into the actual spot inside OnPropertyChanged.
 * HasUnsavedChanges is then recomputed by comparing the actual spot with the original one.
 * GetInternalSpot hands out that same actual instance, so a caller sees every edit that has been
 * applied.
 */
using System;
using System.Linq;
using System.Xml;

using static TelreRex.Configurator.SDK.Localization;
using TelreRex.Settings.Onvif;

using Onvif.Services;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings;

public class OnvifCameraPresetTourUnknowTypePositionSettings
	: OnvifCameraPresetTourPositionSettings
{
	public OnvifCameraPresetTourUnknowTypePositionSettings(PTZPresetTourSpot original, PTZPresetTourSpot actual, PTZPresetTourOptions options)
		: base(original, actual, options)
	{
	}
}

public class OnvifCameraPresetTourHomePositionSettings
	: OnvifCameraPresetTourPositionSettings
{
	public OnvifCameraPresetTourHomePositionSettings(PTZPresetTourSpot original, PTZPresetTourSpot actual, PTZPresetTourOptions options)
		: base(original, actual, options)
	{
	}
}

public class OnvifCameraPresetTourStoredPositionSettings
	: OnvifCameraPresetTourPositionSettings
{
	public string Token
	{
		get;
	}

	public OnvifCameraPresetTourStoredPositionSettings(string token, PTZPresetTourSpot original, PTZPresetTourSpot actual, PTZPresetTourOptions options)
		: base(original, actual, options)
	{
		Token = token;
	}
}

public class OnvifCameraPresetTourExactPositionSettings
	: OnvifCameraPresetTourPositionSettings
{
	public PTZVector PTZVector
	{
		get;
	}

	public OnvifCameraPresetTourExactPositionSettings(PTZVector ptzVector, PTZPresetTourSpot original, PTZPresetTourSpot actual, PTZPresetTourOptions options)
		: base(original, actual, options)
	{
		PTZVector = ptzVector;
	}
}

public abstract class OnvifCameraPresetTourPositionSettings
	: NotifyObject
{
	private TimeSpan? _stayTime;
	public TimeSpan? StayTime
	{
		get => _stayTime;
		// The value is clamped between StayTimeMin and StayTimeMax. For example, with a value of
		// 30s, a minimum of 5s and a maximum of 20s, Max gives 30s and Min gives 20s. Because Lift
		// returns the non-null side, setting null while a minimum exists stores that minimum.
		set => SetProperty(ref _stayTime, MinFunc(MaxFunc(value, StayTimeMin), StayTimeMax));
	}

	public TimeSpan? StayTimeMin
	{
		get;
	}
	public TimeSpan? StayTimeMax
	{
		get;
	}

	private PTZSpeed _speed;
	public PTZSpeed Speed
	{
		get => _speed;
		set => SetProperty(ref _speed, value);
	}

	private bool _hasUnsavedChanges;
	public bool HasUnsavedChanges
	{
		get => _hasUnsavedChanges;
		private set => SetProperty(ref _hasUnsavedChanges, value);
	}

	private PTZPresetTourSpot _settingsOriginal;
	protected PTZPresetTourSpot _settingsActual;

	internal PTZPresetTourSpot GetInternalSpot()
	{
		return _settingsActual;
	}

	protected OnvifCameraPresetTourPositionSettings(PTZPresetTourSpot original, PTZPresetTourSpot actual, PTZPresetTourOptions? options)
	{
		_settingsOriginal = original;
		_settingsActual = actual;

		// This assigns the field directly, which bypasses clamping and OnPropertyChanged.
		// Construction therefore never rewrites the spot or triggers the unsaved-changes check.
		_stayTime = OnvifCameraPresetTourSettings.ParseDuration(actual.StayTime);
		StayTimeMin = OnvifCameraPresetTourSettings.ParseDuration(options?.TourSpot?.StayTime?.Min);
		StayTimeMax = OnvifCameraPresetTourSettings.ParseDuration(options?.TourSpot?.StayTime?.Max);
		_speed = actual.Speed;
	}

	public static OnvifCameraPresetTourPositionSettings CreateFrom(PTZPresetTourSpot original, PTZPresetTourSpot actual, PTZPresetTourOptions options)
	{
		// The case true pattern only matches a boxed true. A false value falls through to the
		// unknown-type settings.
		switch(actual.PresetDetail.Item)
		{
			case true:
				return new OnvifCameraPresetTourHomePositionSettings(original, actual, options);
			case PTZVector ptzVector:
				return new OnvifCameraPresetTourExactPositionSettings(ptzVector, original, actual, options);
			case string token:
				return new OnvifCameraPresetTourStoredPositionSettings(token, original, actual, options);
			default:
				return new OnvifCameraPresetTourUnknowTypePositionSettings(original, actual, options);
		}
	}

	protected override void OnPropertyChanged(string propertyName)
	{
		base.OnPropertyChanged(propertyName);

		switch(propertyName)
		{
			// The TimeSpan is written as xsd:duration text, so 20 seconds becomes "PT20S". A null
			// StayTime clears the spot's stay time.
			case nameof(StayTime): _settingsActual.StayTime = StayTime != null ? XmlConvert.ToString(StayTime.Value) : null; break;
			case nameof(Speed): _settingsActual.Speed = Speed.Clone(); break;
		}

		// This runs after every property notification, not only after StayTime and Speed changes.
		CheckForUnsavedChanges();
	}

	private void CheckForUnsavedChanges()
	{
		HasUnsavedChanges = !_settingsActual.Equals(_settingsOriginal);
	}

	/// <summary>
	/// Turns a binary function into one that accepts nullable values. If both values are present,
	/// func is applied. If only one is present, that one is returned. If both are null, null is
	/// returned. A missing bound therefore leaves the value unchanged.
	/// </summary>
	static Func<T?, T?, T?> Lift<T>(Func<T, T, T> func) where T : struct
	{
		return (a, b) =>
		{
			if(a.HasValue)
				return b.HasValue ? func(a.Value, b.Value) : a;
			return b;
		};
	}

	private static readonly Func<TimeSpan?, TimeSpan?, TimeSpan?> MaxFunc = Lift<TimeSpan>((x, y) => TimeSpan.FromTicks(Math.Max(x.Ticks, y.Ticks)));
	private static readonly Func<TimeSpan?, TimeSpan?, TimeSpan?> MinFunc = Lift<TimeSpan>((x, y) => TimeSpan.FromTicks(Math.Min(x.Ticks, y.Ticks)));
}
