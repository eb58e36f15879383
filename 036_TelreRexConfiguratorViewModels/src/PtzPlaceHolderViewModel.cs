/*
 * Hosts one PTZ pane for a channel and switches its content between the controls view model and
 * the IP settings view model. The controls raise SettingsDialogInvoked to switch to settings, and
 * the settings raise BackCommandInvoked to switch back. Each switch first creates the new child
 * and publishes it as CurrentPtzViewModel, then unhooks and destroys the old one. Closing the
 * placeholder destroys the current child. When IsActive is set to true while the controls are
 * shown, their prepositions are refreshed.
 */
using System;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Services;
using TelreRex.ptz;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels;

public class PtzPlaceHolderViewModel : ViewModelBase, IPtzViewChooser
{
  public class ConstructorArgs
  {
    public IVideoChannel Channel { get; }
    public ChannelMarker ChannelMarker { get; }
    public IPTZSession Session { get; }
    public Action<string> AddError { get; }

    public ConstructorArgs(IVideoChannel channel, ChannelMarker channelMarker, IPTZSession session, Action<string> addError)
    {
      ChannelMarker = channelMarker;
      Session = session;
      AddError = addError;
      Channel = channel;
    }
  }

  public static readonly PropertyData CurrentViewModelProperty = RegisterProperty<PtzPlaceHolderViewModel, ViewModelBase>(x => x.CurrentPtzViewModel);
  public ViewModelBase CurrentPtzViewModel
  {
    get => GetValue<ViewModelBase>(CurrentViewModelProperty);
    private set => SetValue(CurrentViewModelProperty, value);
  }

  public static readonly PropertyData IsActiveProperty = RegisterProperty<PtzPlaceHolderViewModel, bool>(x => x.IsActive);
  public bool IsActive
  {
    // The getter is private: outside code can only set activity, and it is read only inside
    // OnPropertyChanged.
    private get => GetValue<bool>(IsActiveProperty);
    set => SetValue(IsActiveProperty, value);
  }

  private readonly IVideoChannel _channel;
  private readonly ChannelMarker _channelMarker;
  private readonly IPTZSession _ptzSession;
  private readonly Action<string> _addError;
  private readonly IViewModelFactory _viewModelFactory;

  public PtzPlaceHolderViewModel(ConstructorArgs? args, IViewModelFactory viewModelFactory)
  {
    // Each argument is checked on its own. If args itself is null, the first check throws and
    // reports Channel.
    _channel = args?.Channel ?? throw new ArgumentNullException(nameof(args.Channel));
    _channelMarker = args?.ChannelMarker ?? throw new ArgumentNullException(nameof(args.ChannelMarker));
    _ptzSession = args?.Session ?? throw new ArgumentNullException(nameof(args.Session));
    _addError = args?.AddError ?? throw new ArgumentNullException(nameof(args.AddError));

    _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

    CurrentPtzViewModel = CreateControlsVm();
  }

  protected override Task CloseAsync()
  {
    CloseViewModel(CurrentPtzViewModel);
    // The destroyed child is dropped, so the property is null from here on despite its
    // non-nullable type.
    CurrentPtzViewModel = null!;
    return base.CloseAsync();
  }

  private ViewModelBase CreateControlsVm()
  {
    var controlsVm = _viewModelFactory.CreateViewModel<PtzControlsViewModel>(
      new PtzControlsViewModel.ConstructorArgs(_channel, _channelMarker, _ptzSession, _addError));

    // This is unsubscribed in CloseViewModel; without that, a destroyed controls view model could
    // still switch the pane.
    controlsVm.SettingsDialogInvoked += OnSettingsDialogInvoked;
    return controlsVm;
  }

  private ViewModelBase CreateSettingsVm()
  {
    // The settings page is always the IP variant, built from the same marker and session that the
    // controls received.
    var settingsVm = _viewModelFactory.CreateViewModel<IpPtzSettingsViewModel>(
      new IpPtzSettingsViewModel.ConstructorArgs(_channelMarker, _ptzSession));

    settingsVm.BackCommandInvoked += OnBackCommandInvoked;
    return settingsVm;
  }

  private void OnBackCommandInvoked(object? sender, EventArgs e)
  {
    var oldVm = CurrentPtzViewModel;
    // The new child is published before the old one is destroyed, so the property never refers to
    // a destroyed view model during the switch.
    CurrentPtzViewModel = CreateControlsVm();
    CloseViewModel(oldVm);
  }

  private void OnSettingsDialogInvoked(object? sender, EventArgs e)
  {
    var oldVm = CurrentPtzViewModel;
    CurrentPtzViewModel = CreateSettingsVm();
    CloseViewModel(oldVm);
  }

  private void CloseViewModel(IViewModel viewModel)
  {
    // Unhooks the one event this class attached, chosen by the child's type; any other view model
    // is only destroyed.
    if (viewModel is PtzControlsViewModel controlsVm)
    {
      controlsVm.SettingsDialogInvoked -= OnSettingsDialogInvoked;
    }
    else if (viewModel is PtzSettingsViewModel settingsVM)
    {
      settingsVM.BackCommandInvoked -= OnBackCommandInvoked;
    }

    CatelViewModelHelper.Destroy(viewModel);
  }

  protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
  {
    // Prepositions are refreshed only when IsActive becomes true while the controls are showing.
    // Becoming inactive, or showing settings, does nothing extra.
    if (args.PropertyName == nameof(IsActive) && CurrentPtzViewModel is PtzControlsViewModel controlsVm && IsActive)
    {
      controlsVm.UpdatePrepositions();
    }

    base.OnPropertyChanged(args);
  }
}
