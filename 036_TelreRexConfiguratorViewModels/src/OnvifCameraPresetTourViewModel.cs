using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using Onvif.Services;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.ConfiguratorCore.Services;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Edits the selected preset tour of an ONVIF camera: its name and the stay time and speed of each of
/// its positions, with the camera's presets at hand; apply writes the tour to the camera.
/// </summary>
public class OnvifCameraPresetTourViewModel : ViewModelBase
{
    public class ConstructorArgs
    {
        public OnvifCameraPresetTourSettings Tour { get; }

        public ObservableCollection<PTZPreset> Presets { get; }

        public ISnackbarMessageQueue MessageQueue { get; }

        public ConstructorArgs(OnvifCameraPresetTourSettings tour, ObservableCollection<PTZPreset> presets, ISnackbarMessageQueue messageQueue)
        {
            Tour = tour ?? throw new ArgumentNullException(nameof(tour));
            Presets = presets;
            MessageQueue = messageQueue ?? throw new ArgumentNullException(nameof(messageQueue));
        }
    }

    public static readonly PropertyData ModelProperty = RegisterProperty<OnvifCameraPresetTourViewModel, OnvifCameraPresetTourSettings>(x => x.Model);
    public static readonly PropertyData NameProperty = RegisterProperty<OnvifCameraPresetTourViewModel, string>(x => x.Name);
    public static readonly PropertyData PositionsProperty = RegisterProperty<OnvifCameraPresetTourViewModel, IReadOnlyList<OnvifCameraPresetTourPositionSettings>>(x => x.Positions);
    public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<OnvifCameraPresetTourViewModel, bool>(x => x.HasUnsavedChanges);

    private readonly ISnackbarMessageQueue _messageQueue;
    private readonly ITraceSystem _traceSystem;
    private readonly CancellationTokenSource _lifetime = new();

    [Model(SupportIEditableObject = false)]
    public OnvifCameraPresetTourSettings Model
    {
        get => GetValue<OnvifCameraPresetTourSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel]
    public string Name
    {
        get => GetValue<string>(NameProperty);
        set => SetValue(NameProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public IReadOnlyList<OnvifCameraPresetTourPositionSettings> Positions => GetValue<IReadOnlyList<OnvifCameraPresetTourPositionSettings>>(PositionsProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);

    /// <summary>
    /// The camera's presets, the same list as the page's.
    /// </summary>
    public ObservableCollection<PTZPreset> Presets { get; }

    public TaskCommand ApplySettingsCommand { get; }

    public OnvifCameraPresetTourViewModel(ConstructorArgs args, ITraceSystem traceSystem)
    {
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        _messageQueue = args.MessageQueue;
        Presets = args.Presets;
        Model = args.Tour;
        ApplySettingsCommand = new TaskCommand(ExecuteApplySettingsAsync, () => HasUnsavedChanges);
    }

    protected override Task CloseAsync()
    {
        _lifetime.Cancel();
        return base.CloseAsync();
    }

    private async Task ExecuteApplySettingsAsync()
    {
        try
        {
            await Model.SaveAsync(_traceSystem.Trace, _lifetime.Token);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            _messageQueue.Enqueue($"{Localization.SetSettingError} {e.Message}");
        }
    }
}
