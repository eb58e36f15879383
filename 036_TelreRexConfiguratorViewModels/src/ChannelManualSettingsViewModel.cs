using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.IPCamsDesc;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// Edits how a channel, or several channels at once, take their camera's streams when it is set up
/// by model rather than found over ONVIF: the catalogue model, the stream addresses, ports,
/// transport, audio, PTZ and pin counts. Choosing another model fills the settings from the
/// catalogue, and the model's default credentials go to the connection point.
/// </summary>
public class ChannelManualSettingsViewModel : ViewModelBase
{
    public class ConstructorArgs
    {
        public IChannelManualSettings Settings { get; }

        public ICameraModelDescriptionsService ModelsDescriptions { get; }

        public Action<Credential> SetCredentials { get; }

        public ConstructorArgs(IChannelManualSettings settings, ICameraModelDescriptionsService modelsDescriptions, Action<Credential> setCredentials)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            ModelsDescriptions = modelsDescriptions ?? throw new ArgumentNullException(nameof(modelsDescriptions));
            SetCredentials = setCredentials ?? throw new ArgumentNullException(nameof(setCredentials));
        }
    }

    public static readonly PropertyData ModelProperty = RegisterProperty<ChannelManualSettingsViewModel, IChannelManualSettings>(x => x.Model);
    public static readonly PropertyData SelectedModelProperty = RegisterProperty<ChannelManualSettingsViewModel, CameraModelDescription>(x => x.SelectedModel);
    public static readonly PropertyData UseMJpegProperty = RegisterProperty<ChannelManualSettingsViewModel, bool?>(x => x.UseMJpeg);
    public static readonly PropertyData Url1Property = RegisterProperty<ChannelManualSettingsViewModel, string>(x => x.Url1);
    public static readonly PropertyData Url2Property = RegisterProperty<ChannelManualSettingsViewModel, string>(x => x.Url2);
    public static readonly PropertyData IsSecondaryStreamEnabledProperty = RegisterProperty<ChannelManualSettingsViewModel, bool?>(x => x.IsSecondaryStreamEnabled);
    public static readonly PropertyData PortRTSPProperty = RegisterProperty<ChannelManualSettingsViewModel, int?>(x => x.PortRTSP);
    public static readonly PropertyData UseTCPProperty = RegisterProperty<ChannelManualSettingsViewModel, bool?>(x => x.UseTCP);
    public static readonly PropertyData PortForDetectorProperty = RegisterProperty<ChannelManualSettingsViewModel, int?>(x => x.PortForDetector);
    public static readonly PropertyData PortForAudioProperty = RegisterProperty<ChannelManualSettingsViewModel, int?>(x => x.PortForAudio);
    public static readonly PropertyData TimeoutProperty = RegisterProperty<ChannelManualSettingsViewModel, int?>(x => x.Timeout);
    public static readonly PropertyData IsAudioEnabledProperty = RegisterProperty<ChannelManualSettingsViewModel, bool?>(x => x.IsAudioEnabled);
    public static readonly PropertyData IsPTZEnabledProperty = RegisterProperty<ChannelManualSettingsViewModel, bool?>(x => x.IsPTZEnabled);
    public static readonly PropertyData IsBidirectionalAudioEnabledProperty = RegisterProperty<ChannelManualSettingsViewModel, bool?>(x => x.IsBidirectionalAudioEnabled);
    public static readonly PropertyData NumInPinsProperty = RegisterProperty<ChannelManualSettingsViewModel, int?>(x => x.NumInPins);
    public static readonly PropertyData NumOutPinsProperty = RegisterProperty<ChannelManualSettingsViewModel, int?>(x => x.NumOutPins);
    public static readonly PropertyData BaseModelProperty = RegisterProperty<ChannelManualSettingsViewModel, CameraModelDescription>(x => x.BaseModel);
    public static readonly PropertyData PossibleUrls1Property = RegisterProperty<ChannelManualSettingsViewModel, IReadOnlyList<IPCamURLDescription>>(x => x.PossibleUrls1);
    public static readonly PropertyData PossibleUrls2Property = RegisterProperty<ChannelManualSettingsViewModel, IReadOnlyList<IPCamURLDescription>>(x => x.PossibleUrls2);
    public static readonly PropertyData IsMJpegSupportedProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.IsMJpegSupported);
    public static readonly PropertyData CanUseMJpegProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.CanUseMJpeg);
    public static readonly PropertyData IsSecondStreamSupportedProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.IsSecondStreamSupported);
    public static readonly PropertyData IsAudioSupportedProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.IsAudioSupported);
    public static readonly PropertyData IsPTZSupportedProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.IsPTZSupported);
    public static readonly PropertyData IsBidirectionalAudioSupportedProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.IsBidirectionalAudioSupported);
    public static readonly PropertyData InPinsMaxCountProperty = RegisterProperty<ChannelManualSettingsViewModel, int>(x => x.InPinsMaxCount);
    public static readonly PropertyData OutPinsMaxCountProperty = RegisterProperty<ChannelManualSettingsViewModel, int>(x => x.OutPinsMaxCount);
    public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.HasUnsavedChanges);
    public static readonly PropertyData HasExternalChangesProperty = RegisterProperty<ChannelManualSettingsViewModel, bool>(x => x.HasExternalChanges);

    private readonly Action<Credential> _setCredentials;
    private readonly ITraceSystem _traceSystem;

    [Model(SupportIEditableObject = false)]
    public IChannelManualSettings Model
    {
        get => GetValue<IChannelManualSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    /// <summary>
    /// The catalogue's models that the server's version supports.
    /// </summary>
    public IReadOnlyList<CameraModelDescription> Models { get; }

    public CameraModelDescription SelectedModel
    {
        get => GetValue<CameraModelDescription>(SelectedModelProperty);
        set => SetValue(SelectedModelProperty, value);
    }

    [ViewModelToModel]
    public bool? UseMJpeg
    {
        get => GetValue<bool?>(UseMJpegProperty);
        set => SetValue(UseMJpegProperty, value);
    }

    [ViewModelToModel]
    public string Url1
    {
        get => GetValue<string>(Url1Property);
        set => SetValue(Url1Property, value);
    }

    [ViewModelToModel]
    public string Url2
    {
        get => GetValue<string>(Url2Property);
        set => SetValue(Url2Property, value);
    }

    [ViewModelToModel]
    public bool? IsSecondaryStreamEnabled
    {
        get => GetValue<bool?>(IsSecondaryStreamEnabledProperty);
        set => SetValue(IsSecondaryStreamEnabledProperty, value);
    }

    [ViewModelToModel]
    public int? PortRTSP
    {
        get => GetValue<int?>(PortRTSPProperty);
        set => SetValue(PortRTSPProperty, value);
    }

    [ViewModelToModel]
    public bool? UseTCP
    {
        get => GetValue<bool?>(UseTCPProperty);
        set => SetValue(UseTCPProperty, value);
    }

    [ViewModelToModel]
    public int? PortForDetector
    {
        get => GetValue<int?>(PortForDetectorProperty);
        set => SetValue(PortForDetectorProperty, value);
    }

    [ViewModelToModel]
    public int? PortForAudio
    {
        get => GetValue<int?>(PortForAudioProperty);
        set => SetValue(PortForAudioProperty, value);
    }

    [ViewModelToModel]
    public int? Timeout
    {
        get => GetValue<int?>(TimeoutProperty);
        set => SetValue(TimeoutProperty, value);
    }

    [ViewModelToModel]
    public bool? IsAudioEnabled
    {
        get => GetValue<bool?>(IsAudioEnabledProperty);
        set => SetValue(IsAudioEnabledProperty, value);
    }

    [ViewModelToModel]
    public bool? IsPTZEnabled
    {
        get => GetValue<bool?>(IsPTZEnabledProperty);
        set => SetValue(IsPTZEnabledProperty, value);
    }

    [ViewModelToModel]
    public bool? IsBidirectionalAudioEnabled
    {
        get => GetValue<bool?>(IsBidirectionalAudioEnabledProperty);
        set => SetValue(IsBidirectionalAudioEnabledProperty, value);
    }

    [ViewModelToModel]
    public int? NumInPins
    {
        get => GetValue<int?>(NumInPinsProperty);
        set => SetValue(NumInPinsProperty, value);
    }

    [ViewModelToModel]
    public int? NumOutPins
    {
        get => GetValue<int?>(NumOutPinsProperty);
        set => SetValue(NumOutPinsProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public CameraModelDescription BaseModel => GetValue<CameraModelDescription>(BaseModelProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public IReadOnlyList<IPCamURLDescription> PossibleUrls1 => GetValue<IReadOnlyList<IPCamURLDescription>>(PossibleUrls1Property);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public IReadOnlyList<IPCamURLDescription> PossibleUrls2 => GetValue<IReadOnlyList<IPCamURLDescription>>(PossibleUrls2Property);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool IsMJpegSupported => GetValue<bool>(IsMJpegSupportedProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool CanUseMJpeg => GetValue<bool>(CanUseMJpegProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool IsSecondStreamSupported => GetValue<bool>(IsSecondStreamSupportedProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool IsAudioSupported => GetValue<bool>(IsAudioSupportedProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool IsPTZSupported => GetValue<bool>(IsPTZSupportedProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool IsBidirectionalAudioSupported => GetValue<bool>(IsBidirectionalAudioSupportedProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public int InPinsMaxCount => GetValue<int>(InPinsMaxCountProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public int OutPinsMaxCount => GetValue<int>(OutPinsMaxCountProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool HasExternalChanges => GetValue<bool>(HasExternalChangesProperty);

    public ChannelManualSettingsViewModel(ConstructorArgs args, ITraceSystem traceSystem)
    {
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
        _setCredentials = args.SetCredentials;
        Model = args.Settings;
        Models = args.ModelsDescriptions.Models.Where(model => model.IsSupported(Model.ServerVersion)).ToArray();
        SelectedModel = Model.BaseModel;
    }

    /// <summary>
    /// Selects the catalogue model of the brand and name given; a brand that isUnknownBrand accepts
    /// stands for the unknown models. Returns whether one was found.
    /// </summary>
    public bool TrySetSelectedModel(string brand, string baseModel, Func<string, bool> isUnknownBrand)
    {
        var model = Models.FirstOrDefault(item => (isUnknownBrand(brand) ? item.IsUnknown : item.Brand == brand) && item.Name == baseModel);
        if (model is null)
            return false;
        SelectedModel = model;
        return true;
    }

    /// <summary>
    /// Saves the changes; a failure or cancellation reaches the caller, which reports it.
    /// </summary>
    public Task ExecuteApplySettingAsync(CancellationToken cancellationToken) => Model.SaveAsync(_traceSystem.Trace, cancellationToken);

    /// <summary>
    /// Bindings read every value again, as after settings pasted into the model.
    /// </summary>
    public void RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        // Another model than the one the settings hold fills them from the catalogue.
        if (e.PropertyName == nameof(SelectedModel) && SelectedModel is not null && !Equals(SelectedModel, Model.BaseModel))
            Model.CopyFrom(SelectedModel, _setCredentials);
        base.OnPropertyChanged(e);
    }

    protected override Task CloseAsync()
    {
        Model.Dispose();
        return base.CloseAsync();
    }
}
