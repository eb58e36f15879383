/*
 * Edits the RcSabotage detector settings of one channel. Three checkboxes map to the Unfocus,
 * Flash and Dark flags of SabotageKind, and sensitivity and event-repeat values are copied from
 * Detector and written back whenever they change. OnParameterInitialized must run first to unpack
 * ChannelInfo and the save-settings provider from Parameter. When all three flags are cleared,
 * IsNoOneAnalyzerEnabled becomes true and saving is disabled, while Detector keeps its last
 * non-empty kind.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ConfigGUI.Model.Data;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.Base;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleRcSabotageViewModel : HttpServiceViewModel<AnalyticsModuleRcSabotage, DataModel>
{
  private ISaveSettingsProvider _saveSettingsProvider;
  private bool _isUnfocusDetecting;
  private bool _isFlashDetecting;
  private bool _isDarkDetecting;
  private float _sensitivity;
  private bool _isNoOneAnalyzerEnabled;
  private bool _isEventRepeat;
  private int _eventRepeatSec;

  public ChannelInfo ChannelInfo { get; set; }

  /// <summary>
  /// Looks up the RcSabotage entry on every read; First throws if the channel has none.
  /// </summary>
  private RcSabotageDetectorSettings Detector =>
    (RcSabotageDetectorSettings)ChannelInfo.AnalyticsChannel
      .Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.RcSabotage).Value;

  public bool IsUnfocusDetecting
  {
    get => _isUnfocusDetecting;
    set => RaisePropertyChanged(ref _isUnfocusDetecting, value);
  }

  public bool IsFlashDetecting
  {
    get => _isFlashDetecting;
    set => RaisePropertyChanged(ref _isFlashDetecting, value);
  }

  public bool IsDarkDetecting
  {
    get => _isDarkDetecting;
    set => RaisePropertyChanged(ref _isDarkDetecting, value);
  }

  public float Sensitivity
  {
    get => _sensitivity;
    set => RaisePropertyChanged(ref _sensitivity, value);
  }

  /// <summary>
  /// Set only by Validate: it is true when no sabotage flag is checked, and a change toggles the
  /// save button in OnPropertyChanged.
  /// </summary>
  public bool IsNoOneAnalyzerEnabled
  {
    get => _isNoOneAnalyzerEnabled;
    set
    {
      if (_isNoOneAnalyzerEnabled == value) return;
      _isNoOneAnalyzerEnabled = value;
      OnPropertyChanged(nameof(IsNoOneAnalyzerEnabled));
    }
  }

  public bool IsEventRepeat
  {
    get => _isEventRepeat;
    set => RaisePropertyChanged(ref _isEventRepeat, value);
  }

  public int EventRepeatSec
  {
    get => _eventRepeatSec;
    set => RaisePropertyChanged(ref _eventRepeatSec, value);
  }

  public AnalyticsModuleRcSabotageViewModel(AnalyticServiceHttp httpService) : base(httpService)
  {
  }

  protected override void OnParameterInitialized()
  {
    (ChannelInfo, _saveSettingsProvider, _) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter;

    // Each flag assignment writes a partial kind back to Detector. For example, a stored
    // Unfocus|Dark is briefly rewritten as Unfocus before Dark is set, and the final value matches
    // the stored one.
    var kind = Detector.Kind;
    IsUnfocusDetecting = kind.HasFlag(SabotageKind.Unfocus);
    IsFlashDetecting = kind.HasFlag(SabotageKind.Flash);
    IsDarkDetecting = kind.HasFlag(SabotageKind.Dark);
    Sensitivity = Detector.Sensitivity;
    IsEventRepeat = Detector.IsEventRepeat;
    EventRepeatSec = Detector.EventRepeatSec;

    Validate();

    // Also covers the case where IsNoOneAnalyzerEnabled stays at its default false, when no change
    // event fires.
    _saveSettingsProvider.IsSaveBtnEnabled = !IsNoOneAnalyzerEnabled;
  }

  protected override void OnPropertyChanged(string propertyName = null)
  {
    base.OnPropertyChanged(propertyName);

    switch (propertyName)
    {
      case nameof(Sensitivity):
        Detector.Sensitivity = Sensitivity;
        break;

      case nameof(IsEventRepeat):
        Detector.IsEventRepeat = IsEventRepeat;
        break;

      case nameof(EventRepeatSec):
        Detector.EventRepeatSec = EventRepeatSec;
        break;

      case nameof(IsNoOneAnalyzerEnabled):
        _saveSettingsProvider.IsSaveBtnEnabled = !IsNoOneAnalyzerEnabled;
        break;

      case nameof(IsUnfocusDetecting) or nameof(IsFlashDetecting) or nameof(IsDarkDetecting):
        // Kind is written only for a non-empty combination. Clearing the last checkbox leaves
        // Detector.Kind at its previous value, and Validate disables saving instead.
        if (TryCreateKind(IsUnfocusDetecting, IsFlashDetecting, IsDarkDetecting, out var kind) &&
            kind != SabotageKind.None)
          Detector.Kind = (SabotageKind)kind;
        Validate();
        break;
    }
  }

  /// <summary>
  /// Builds the flag combination. For example, Unfocus and Dark give Unfocus|Dark and true; all
  /// false gives None and false, and the out value is still non-null.
  /// </summary>
  private static bool TryCreateKind(
    bool isUnfocusDetecting,
    bool isFlashDetecting,
    bool isDarkDetecting,
    [NotNullWhen(true)] out SabotageKind? sabotageKind)
  {
    sabotageKind = SabotageKind.None;
    if (isUnfocusDetecting)
      sabotageKind |= SabotageKind.Unfocus;
    if (isFlashDetecting)
      sabotageKind |= SabotageKind.Flash;
    if (isDarkDetecting)
      sabotageKind |= SabotageKind.Dark;
    return sabotageKind != SabotageKind.None;
  }

  private void Validate() =>
    IsNoOneAnalyzerEnabled = !IsUnfocusDetecting && !IsFlashDetecting && !IsDarkDetecting;
}
