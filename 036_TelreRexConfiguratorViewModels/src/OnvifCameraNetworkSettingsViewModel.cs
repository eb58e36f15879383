/*
 * Loads, edits and applies the network adapter settings of an ONVIF camera channel for a WPF view.
 * InitializeAsync fetches a settings model from the channel with an 8 second limit, and the
 * view-model properties mirror that model through Catel's model mapping. Applying first pushes the
 * manual settings to the camera. In manual mode it then rewrites the channel's stored connection
 * address and ports from the camera's RTSP and HTTP protocol entries. The descriptor's Restarted
 * event reloads everything and its Stopped event cancels pending work, and both share the
 * _lifetime token source with load and apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Settings.Onvif;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels;

public class OnvifCameraNetworkSettingsViewModel : ViewModelBase
{
    public static readonly PropertyData ModelProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, OnvifNetworkAdapterSettings>(x => x.Model);

    /// <summary>
    /// The Catel model: properties marked ViewModelToModel map to same-named members of this
    /// object. SupportIEditableObject = false means Catel does not call begin, cancel or end edit
    /// on it.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public OnvifNetworkAdapterSettings Model
    {
        get => GetValue<OnvifNetworkAdapterSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value, true);
    }

    public static readonly PropertyData IsDHCPEnabledOriginalProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, bool>(x => x.IsDHCPEnabledOriginal);

    /// <summary>
    /// One-way mapping, so the value flows from Model to this property only, and there is no
    /// setter.
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWayToViewModel)]
    public bool IsDHCPEnabledOriginal
    {
        get => GetValue<bool>(IsDHCPEnabledOriginalProperty);
    }

    public static readonly PropertyData IsDHCPEnabledProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, bool>(x => x.IsDHCPEnabled);

    /// <summary>
    /// Two-way mapped. It also feeds the HasUnsavedChanges formula and decides whether the manual
    /// address and mask are validated.
    /// </summary>
    [ViewModelToModel]
    public bool IsDHCPEnabled
    {
        get => GetValue<bool>(IsDHCPEnabledProperty);
        set => SetValue(IsDHCPEnabledProperty, value, true);
    }

    public static readonly PropertyData FromDHCPAddressProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, string>(x => x.FromDHCPAddress);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWayToViewModel)]
    public string FromDHCPAddress
    {
        get => GetValue<string>(FromDHCPAddressProperty);
        private set=> SetValue(FromDHCPAddressProperty, value, true);
    }

    public static readonly PropertyData FromDHCPMaskProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, string>(x => x.FromDHCPMask);

    [ViewModelToModel]
    public string FromDHCPMask
    {
        get => GetValue<string>(FromDHCPMaskProperty);
        private set => SetValue(FromDHCPMaskProperty, value, true);
    }

    public static readonly PropertyData ManualAddressProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, string>(x => x.ManualAddress);

    [ViewModelToModel]
    public string ManualAddress
    {
        get => GetValue<string>(ManualAddressProperty);
        set => SetValue(ManualAddressProperty, value, true);
    }

    public static readonly PropertyData ManualMaskProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, string>(x => x.ManualMask);

    [ViewModelToModel]
    public string ManualMask
    {
        get => GetValue<string>(ManualMaskProperty);
        set => SetValue(ManualMaskProperty, value, true);
    }

    public static readonly PropertyData ProtocolsProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, OnvifNetworkProtocolSettingsOnCamera[]>(x => x.Protocols);

    /// <summary>
    /// Read by the apply step to pick the RTSP and HTTP ports written into the channel's connection
    /// settings.
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWayToViewModel)]
    public OnvifNetworkProtocolSettingsOnCamera[] Protocols => GetValue<OnvifNetworkProtocolSettingsOnCamera[]>(ProtocolsProperty);

    private readonly OnvifCameraNetworkSettingsDescriptor _settingsDescriptor;
    private readonly ITraceSystem _traceSystem;

    /// <summary>
    /// Shared by load and apply as the cancel source for close and stop. It is null after close or
    /// stop until InitializeAsync runs again, and apply returns early while it is null.
    /// </summary>
    private CancellationTokenSource _lifetime;

    public static readonly PropertyData HasUnsavedChangesProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, bool>(x => x.HasUnsavedChanges);

    /// <summary>
    /// True only when the model reports unsaved changes and DHCP is off. For example,
    /// Model.HasUnsavedChanges true with IsDHCPEnabled true gives false. It is also the can-execute
    /// condition of ApplySettingsCommand.
    /// </summary>
    public bool HasUnsavedChanges
    {
        get => GetValue<bool>(HasUnsavedChangesProperty);
        private set => SetValue(HasUnsavedChangesProperty, value, true);
    }

    /// <summary>
    /// Always false.
    /// </summary>
    public bool HasExternalChanges => false;

    public static readonly PropertyData IsLoadInProgressProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, bool>(x => x.IsLoadInProgress);

    public bool IsLoadInProgress
    {
        get => GetValue<bool>(IsLoadInProgressProperty);
        private set => SetValue(IsLoadInProgressProperty, value, true);
    }

    public static readonly PropertyData IsSaveInProgressProperty =
        RegisterProperty<OnvifCameraNetworkSettingsViewModel, bool>(x => x.IsSaveInProgress);

    public bool IsSaveInProgress
    {
        get => GetValue<bool>(IsSaveInProgressProperty);
        private set => SetValue(IsSaveInProgressProperty, value, true);
    }

    public OnvifCameraNetworkSettingsViewModel(OnvifCameraNetworkSettingsDescriptor settingsDescriptor, 
                                               ITraceSystem traceSystem)
    {
        _settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
        _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));

        MessageQueue = new SnackbarMessageQueue();

        // The apply command can run only while HasUnsavedChanges is true.
        ApplySettingsCommand = new Command(ExecuteApplySettingAsync, () => HasUnsavedChanges);

        // These handlers are removed in CloseAsync, so a restart after close starts no reload.
        _settingsDescriptor.Restarted += DescriptorOnRestarted;
        _settingsDescriptor.Stopped += DescriptorOnStopped;
    }

    protected override async Task InitializeAsync()
    {
        // A new source on every call, including the reloads from ExecuteRefresh, so apply works
        // again after a stop is followed by a restart.
        _lifetime = new CancellationTokenSource();

        // The load ends at whichever comes first: 8 seconds or a lifetime cancel from close or
        // stop.
        using (var loadSettingTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(8)))
        using (var loadSettingToken = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, loadSettingTimeout.Token))
        {
            IsLoadInProgress = true;

            try
            {
                var cameraChannel = _settingsDescriptor.Channel;

                using (var onvifConnectionSettings = cameraChannel.CreateOnvifConnectionSettings())
                {
                    // If this throws, Model keeps its earlier value, which is null after
                    // ExecuteRefresh or on the first load.
                    Model = await cameraChannel.CreateOnvifNetworkAdapterSettingsAsync(onvifConnectionSettings,
                        _traceSystem.Trace,
                        loadSettingToken.Token);
                }

                // Computed only after a successful load. On failure, HasUnsavedChanges keeps its
                // previous value.
                HasUnsavedChanges = Model.HasUnsavedChanges && !IsDHCPEnabled;
            }
            catch (OperationCanceledException)
            {
                // Both the 8 second timeout and a lifetime cancel end up here, and both are
                // reported with the timeout message.
                MessageQueue.Enqueue(Localization.GetSettingError + ": " + Localization.OnvifAnswerTimeoutError);
            }
            catch (Exception ex)
            {
                MessageQueue.Enqueue(Localization.GetSettingError + ": " + ex.Message);
            }
            finally
            {
                IsLoadInProgress = false;
            }
        }

        // From here on, validation errors show at once rather than waiting for a first save.
        DeferValidationUntilFirstSaveCall = false;
    }

    public SnackbarMessageQueue MessageQueue { get; }

    public Command ApplySettingsCommand { get; }

    protected override Task CloseAsync()
    {
        // Unsubscribing comes first, so no restart can start a new load while the view model shuts
        // down.
        _settingsDescriptor.Restarted -= DescriptorOnRestarted;
        _settingsDescriptor.Stopped -= DescriptorOnStopped;

        if (_lifetime != null)
        {
            // Cancels any load or apply still linked to this token.
            _lifetime.Cancel();
            _lifetime.Dispose();
            _lifetime = null;
        }

        MessageQueue.Dispose();

        // Model is disposed but not set to null here.
        Model?.Dispose();

        return base.OnClosingAsync();
    }

    private void DescriptorOnStopped(object sender, EventArgs e)
    {
        // Cancels in-flight work and clears the field, so apply does nothing until the next
        // InitializeAsync creates a new source.
        if (_lifetime != null)
        {
            _lifetime.Cancel();
            _lifetime.Dispose();
            _lifetime = null;
        }
    }

    private void DescriptorOnRestarted(object sender, EventArgs e)
    {
        ExecuteRefresh();
    }

    private void ExecuteRefresh()
    {
        // Clearing Model blocks apply while the reload runs, and validation skips its checks until
        // a model is back.
        Model?.Dispose();
        Model = null;

        // InitializeAsync is started, not awaited; the task goes to TaskWatcher with a failure
        // message.
        TaskWatcher.Watch(InitializeAsync(), "OnvifCameraNetworkSettingsViewModel.InitializeAsync() failed.");
    }

    private async void ExecuteApplySettingAsync()
    {
        // A null Model means the load failed or a refresh is in progress. The IsSaveInProgress
        // check keeps two applies from overlapping. A null lifetime means close or stop ran.
        if (Model == null || IsSaveInProgress || _lifetime == null)
            return;

        // The finally block below resets this flag on every exit path, including the early return
        // after a camera error.
        IsSaveInProgress = true;

        try
        {
            using var setSettingTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            // Linked token: the save stops on whichever comes first, the 10 second timeout or the
            // lifetime cancel from close or stop. _lifetime is checked above, because close and
            // stop both set it to null.
            using var setSettingToken = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, setSettingTimeout.Token);
            try
            {
                // Sends the manual settings to the camera itself. The channel's own connection
                // settings are changed only after this succeeds.
                await Model.SetManualSettingsAsync(_traceSystem.Trace, setSettingToken.Token);
                HasUnsavedChanges = Model.HasUnsavedChanges && !IsDHCPEnabled;
            }
            catch (Exception ex)
            {
                MessageQueue.Enqueue(Localization.OnvifCameraError + ": " + ex.Message);
                // A camera failure skips the connection update entirely.
                return;
            }

            try
            {
                // Runs in both modes, but only manual mode changes and saves it.
                var onvifConnection = _settingsDescriptor.Channel.CreateOnvifConnectionSettings();

                if (!Model.IsDHCPEnabled)
                {
                    // The channel is disabled while its connection is rewritten, and only
                    // re-enabled if it was enabled before. If any step throws, the channel is
                    // re-enabled and then the catch below runs.
                    bool wasEnabled = _settingsDescriptor.Channel.IsEnabled;
                    if (wasEnabled)
                        _settingsDescriptor.Channel.Disable();

                    try
                    {
                        onvifConnection.IP = Model.ManualAddress;
                        // The first protocol named exactly "RTSP" supplies the stream port. If no
                        // such entry exists, rtspPort is null and the stored port is left as is.
                        var rtsp = Model.Protocols.FirstOrDefault(p => p.Name == "RTSP");
                        var rtspPort = rtsp?.Ports.FirstOrDefault();
                        if (rtspPort != null)
                            onvifConnection.Port = rtspPort.Value;

                        // Likewise, the first "HTTP" entry supplies the ONVIF port, which is kept
                        // when that entry is absent.
                        var http = Model.Protocols.FirstOrDefault(p => p.Name == "HTTP");
                        var httpPort = http?.Ports.FirstOrDefault();
                        if (httpPort != null)
                            onvifConnection.PortOnvif = httpPort.Value;

                        await onvifConnection.SaveAsync(s => _traceSystem.Trace(s), setSettingToken.Token, false);
                        // Waits 3 seconds after saving before the channel is re-enabled. A cancel or
                        // timeout during this wait re-enables it at once.
                        await Task.Delay(TimeSpan.FromSeconds(3), setSettingToken.Token);
                    }
                    finally
                    {
                        if (wasEnabled)
                            _settingsDescriptor.Channel.Enable();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageQueue.Enqueue(Localization.SetSettingError + ": " + ex.Message);
            }
        }
        finally
        {
            IsSaveInProgress = false;
        }
    }

    protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Reacts to the model's own HasUnsavedChanges and IsDHCPEnabled changes, so the flag and
        // the apply command follow edits made in the model.
        if (args.PropertyName == nameof(HasUnsavedChanges) || args.PropertyName == nameof(IsDHCPEnabled))
        {
            HasUnsavedChanges = Model.HasUnsavedChanges && !IsDHCPEnabled;
        }

        base.OnModelPropertyChanged(sender, args);
    }

    protected override void ValidateFields(List<IFieldValidationResult> validationResults)
    {
        // Manual fields are checked only when a model is loaded and DHCP is off. With DHCP on, an
        // empty or malformed address is accepted.
        if (Model != null && !IsDHCPEnabled)
        {
            if (string.IsNullOrEmpty(ManualAddress))
            {
                validationResults.Add(
                    FieldValidationResult.CreateError(ManualAddressProperty, Localization.HostNotSpecified));
            }
            else
            {
                if (!IPAddress.TryParse(ManualAddress, out _))
                {
                    validationResults.Add(
                        FieldValidationResult.CreateError(ManualAddressProperty,
                            Localization.IPAddressParseErrorMessage));
                }
            }

            if (string.IsNullOrEmpty(ManualMask))
            {
                validationResults.Add(
                    FieldValidationResult.CreateError(ManualMaskProperty, Localization.MaskNotSpecified));
            }
            else
            {
                if (!IPAddress.TryParse(ManualMask, out _))
                {
                    validationResults.Add(
                        FieldValidationResult.CreateError(ManualMaskProperty,
                            Localization.IPMaskParseErrorMessage));
                }
            }
        }

        base.ValidateFields(validationResults);
    }
}
