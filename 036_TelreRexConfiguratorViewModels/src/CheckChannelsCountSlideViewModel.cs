using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Wizard slide for the number of IP channels of the server, up to its licensed maximum; a
/// changed number is saved before the wizard moves on.
/// </summary>
public class CheckChannelsCountSlideViewModel : SlideViewModel
{
    public static readonly PropertyData ModelProperty = RegisterProperty<CheckChannelsCountSlideViewModel, ICommonSettings?>(x => x.Model);
    public static readonly PropertyData IPChannelsCountProperty = RegisterProperty<CheckChannelsCountSlideViewModel, int>(x => x.IPChannelsCount);
    public static readonly PropertyData IPChannelsCountMaxProperty = RegisterProperty<CheckChannelsCountSlideViewModel, int>(x => x.IPChannelsCountMax);

    private readonly IVideoServer _server;
    private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _navigator;
    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    [Model(SupportIEditableObject = false)]
    public ICommonSettings? Model
    {
        get => GetValue<ICommonSettings?>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel]
    public int IPChannelsCount
    {
        get => GetValue<int>(IPChannelsCountProperty);
        set => SetValue(IPChannelsCountProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public int IPChannelsCountMax => GetValue<int>(IPChannelsCountMaxProperty);

    public SnackbarMessageQueue MessageQueue { get; } = new();

    public Command NextSlideCommand { get; }

    public Command PreviousSlideCommand { get; }

    public CheckChannelsCountSlideViewModel(OnvifCamerasWizzardViewModel.SlideArgs args, ITraceSystem traceSystem)
    {
        ArgumentNullException.ThrowIfNull(args);
        _server = args.Server;
        _navigator = args.Navigator;
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        NextSlideCommand = new Command(ExecuteNextSlide);
        PreviousSlideCommand = new Command(() => _navigator.PreviousSlide(this));
    }

    public override void Start()
    {
        Model?.Dispose();
        Model = _server.CreateCommonSettings();
    }

    public override void Stop()
    {
    }

    private async void ExecuteNextSlide()
    {
        if (Model is { HasUnsavedChanges: true })
        {
            try
            {
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(16));
                using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
                await Model.SaveAsync(_traceSystem.Trace, combined.Token);
            }
            catch (OperationCanceledException)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {Localization.ServerTimeoutError}");
                return;
            }
            catch (Exception ex)
            {
                MessageQueue.Enqueue($"{Localization.SetSettingError}: {ex.Message}");
                return;
            }
        }

        _navigator.NextSlide(this);
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        _lifetime.Dispose();
        Model?.Dispose();
        MessageQueue.Dispose();
        return base.CloseAsync();
    }
}
