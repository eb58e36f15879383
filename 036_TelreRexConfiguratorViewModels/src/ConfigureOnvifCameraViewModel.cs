using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The dialog that sets a channel up from its camera's ONVIF answers: while they are read it shows
/// the loading page (which can cancel), then their settings or the error (which can read again).
/// OK writes the settings to the channel and closes with true; cancel closes with false.
/// </summary>
public class ConfigureOnvifCameraViewModel : ViewModelBase, IDialogViewModel
{
    public static readonly PropertyData OnvifSettingsViewModelProperty = RegisterProperty<ConfigureOnvifCameraViewModel, ViewModelBase>(x => x.OnvifSettingsViewModel);

    private readonly ChannelOnvifSettingsDescriptor _descriptor;
    private readonly IViewModelFactory _viewModelFactory;
    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    public ViewModelBase OnvifSettingsViewModel
    {
        get => GetValue<ViewModelBase>(OnvifSettingsViewModelProperty);
        private set => SetValue(OnvifSettingsViewModelProperty, value);
    }

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public TaskCommand OkCommand { get; }

    public Command CancelCommand { get; }

    public Action<object> CloseDialog { get; set; }

    public ConfigureOnvifCameraViewModel(ChannelOnvifSettingsDescriptor descriptor, IViewModelFactory viewModelFactory, ITraceSystem traceSystem)
    {
        _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        OkCommand = new TaskCommand(ExecuteOkAsync, () => OnvifSettingsViewModel is ChannelOnvifSettingsViewModel);
        CancelCommand = new Command(() => CloseDialog?.Invoke(false));
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadAsync();
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        return base.CloseAsync();
    }

    private async Task LoadAsync()
    {
        var loading = new ChannelOnvifSettingsLoadingViewModel();
        OnvifSettingsViewModel = loading;
        try
        {
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, loading.CancellationToken);
            var settings = await _descriptor.CreateOnvifSettingsAsync(_traceSystem.Trace, combined.Token);
            OnvifSettingsViewModel = _viewModelFactory.CreateViewModel<ChannelOnvifSettingsViewModel>(settings);
        }
        catch (Exception e) when (!_lifetime.IsCancellationRequested)
        {
            OnvifSettingsViewModel = new ChannelOnvifSettingsErrorViewModel(e) { RefreshSettingsCommand = new Command(async () => await LoadAsync()) };
        }
        finally
        {
            await loading.CancelAndCloseViewModelAsync();
        }
        OkCommand.RaiseCanExecuteChanged();
    }

    private async Task ExecuteOkAsync()
    {
        var settings = ((ChannelOnvifSettingsViewModel)OnvifSettingsViewModel).Model;
        try
        {
            await settings.SaveAsync(_traceSystem.Trace, _lifetime.Token);
            CloseDialog?.Invoke(true);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            MessageQueue.Enqueue($"{Localization.SetSettingError} {e.Message}");
        }
    }
}
