/*
 * Base for PTZ settings pages. It loads the stored speed for a channel into PanTiltAndZoomSpeed
 * and saves the speed back whenever the property changes, while subclasses decide where
 * preferences are read and stored. The initial load runs under a counter-based guard so that
 * filling the property does not immediately save it again. BackCommand only raises
 * BackCommandInvoked; the host decides what follows.
 */
using System;
using System.Threading;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Services;
using TelreRex.ptz;

namespace TelreRex.Configurator.ViewModels;

public abstract class PtzSettingsViewModel : ViewModelBase
{
  public event EventHandler? BackCommandInvoked;

  public Command BackCommand { get; }

  /// <summary>
  /// Greater than zero while a guard from CreateIgnorePropertyChangedMonitor is open; saving is
  /// skipped during that time.
  /// </summary>
  private int _ignorePropertyChangedCounter;

  public static readonly PropertyData PanTiltAndZoomSpeedProperty = RegisterProperty<PtzSettingsViewModel, double>(x => x.PanTiltAndZoomSpeed);
  public double PanTiltAndZoomSpeed
  {
    get => GetValue<double>(PanTiltAndZoomSpeedProperty);
    set => SetValue(PanTiltAndZoomSpeedProperty, value);
  }

  protected PtzUserPreferencesManager PreferencesManager { get; }
  protected abstract bool TryGetPreferences(ChannelMarker marker, out PTZUserPreferences value);
  protected abstract void SetPreferences(ChannelMarker marker, PTZUserPreferences value);

  private readonly ChannelMarker _channelMarker;

  public PtzSettingsViewModel(ChannelMarker channelMarker, PtzUserPreferencesManager preferencesManager)
  {
    _channelMarker = channelMarker ?? throw new ArgumentNullException(nameof(channelMarker));
    PreferencesManager = preferencesManager ?? throw new ArgumentNullException(nameof(preferencesManager));

    // Runs before the subclass constructor body, so overrides can rely here only on
    // PreferencesManager, which is already assigned. The bool result is not checked.
    TryGetPreferences(_channelMarker, out var prefs);

    using (CreateIgnorePropertyChangedMonitor())
    {
      // Only the pan/tilt speed is loaded; it fills the single speed property.
      PanTiltAndZoomSpeed = prefs.PanTiltSpeed;
    }

    BackCommand = new Command(() => BackCommandInvoked?.Invoke(this, EventArgs.Empty));
  }

  private IDisposable CreateIgnorePropertyChangedMonitor()
  {
    // Creating the token increments the counter and disposing it decrements, so nested guards
    // stack and saving resumes only when all are closed.
    return new DisposableToken<object?>(this, _ =>
    {
      Interlocked.Increment(ref _ignorePropertyChangedCounter);
    },
    _ =>
    {
      Interlocked.Decrement(ref _ignorePropertyChangedCounter);
    });
  }

  protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
  {

    if (_ignorePropertyChangedCounter == 0 && args.PropertyName == nameof(PanTiltAndZoomSpeed))
    {
      // The double is truncated to int and passed as both arguments. For example, 7.9 gives (7,
      // 7).
      var prefs = new PTZUserPreferences((int)PanTiltAndZoomSpeed, (int)PanTiltAndZoomSpeed);
      // Each change saves at once, so every value the property takes is stored and applied.
      SetPreferences(_channelMarker, prefs);
    }

    base.OnPropertyChanged(args);
  }
}
