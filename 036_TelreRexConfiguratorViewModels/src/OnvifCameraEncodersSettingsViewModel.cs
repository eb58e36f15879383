/*
 * Loads a camera's ONVIF video encoder settings into a screen model, wraps each encoder in its own
 * editor view model, and writes the edited settings back to the camera. InitializeAsync fetches
 * the model through the descriptor's channel, and InitEncoders then builds the editor collection
 * from the model's encoder list. Editor error changes feed a screen-wide error flag, which gates
 * ApplySettingsCommand together with the model's unsaved-changes flag. A shared cancellation
 * source ties loads and saves to the screen's life; the descriptor's Stopped event cancels them,
 * and its Restarted event reloads everything.
 */
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Settings.Onvif;
using TelreRex.UICommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.ViewModels
{
    public class OnvifCameraEncodersSettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the channel that loads use and the Restarted and Stopped events this view model
        /// follows until CloseAsync.
        /// </summary>
        private readonly OnvifCameraEncodersSettingsDescriptor _settingsDescriptor;

        private readonly ITraceSystem _traceSystem;

        /// <summary>
        /// Created anew by each load, and cancelled and cleared by a descriptor stop or by close,
        /// so it can be null while a save is running.
        /// </summary>
        private CancellationTokenSource _lifetime;

        public static readonly PropertyData ModelProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, OnvifCameraEncodersSettings>(x => x.Model);

        public static readonly PropertyData EncodersProxyProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, IReadOnlyList<VideoEncoderSettings>>(x => x.EncodersProxy);

        public static readonly PropertyData HasUnsavedChangesProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, bool>(x => x.HasUnsavedChanges);

        public static readonly PropertyData EncodersProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, ObservableCollection<VideoEncoderSettingsViewModel>>(x => x.Encoders);

        public static readonly PropertyData HasErrorsOnvifProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, bool>(x => x.HasErrorsOnvif);

        public static readonly PropertyData SelectedIndexProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, int>(x => x.SelectedIndex);

        public static readonly PropertyData IsLoadInProgressProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, bool>(x => x.IsLoadInProgress);

        public static readonly PropertyData IsSaveInProgressProperty = RegisterProperty<OnvifCameraEncodersSettingsViewModel, bool>(x => x.IsSaveInProgress);

        /// <summary>
        /// Catel keeps this as the model, but with edit support off it does not call the model's
        /// begin, cancel or end edit methods.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public OnvifCameraEncodersSettings Model
        {
            get => GetValue<OnvifCameraEncodersSettings>(ModelProperty);
            private set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Mirrors the model's Encoders list one way; InitEncoders reads it, and it is null while
        /// no model is loaded.
        /// </summary>
        [ViewModelToModel("Model", "Encoders", Mode = ViewModelToModelMode.OneWay)]
        public IReadOnlyList<VideoEncoderSettings> EncodersProxy
        {
            get => GetValue<IReadOnlyList<VideoEncoderSettings>>(EncodersProxyProperty);
            set => SetValue(EncodersProxyProperty, value);
        }

        /// <summary>
        /// Taken one way from the model's own flag of the same name, which VmOnPropertyChanged asks
        /// the model to recheck.
        /// </summary>
        [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
        public bool HasUnsavedChanges => GetValue<bool>(HasUnsavedChangesProperty);

        public ObservableCollection<VideoEncoderSettingsViewModel> Encoders
        {
            get => GetValue<ObservableCollection<VideoEncoderSettingsViewModel>>(EncodersProperty);
            set => SetValue(EncodersProperty, value);
        }

        /// <summary>
        /// True while at least one encoder editor reports an error; together with HasUnsavedChanges
        /// it decides whether ApplySettingsCommand can run.
        /// </summary>
        public bool HasErrorsOnvif
        {
            get => GetValue<bool>(HasErrorsOnvifProperty);
            set => SetValue(HasErrorsOnvifProperty, value);
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool HasExternalChanges => false;

        public int SelectedIndex
        {
            get => GetValue<int>(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsLoadInProgress
        {
            get => GetValue<bool>(IsLoadInProgressProperty);
            private set => SetValue(IsLoadInProgressProperty, value);
        }

        public bool IsSaveInProgress
        {
            get => GetValue<bool>(IsSaveInProgressProperty);
            private set => SetValue(IsSaveInProgressProperty, value);
        }

        public SnackbarMessageQueue MessageQueue { get; }

        public Command ApplySettingsCommand { get; }

        public OnvifCameraEncodersSettingsViewModel(OnvifCameraEncodersSettingsDescriptor settingsDescriptor, ITraceSystem traceSystem)
        {
            _settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
            _traceSystem = traceSystem;
            MessageQueue = new SnackbarMessageQueue();
            // Apply is allowed only with pending edits and no editor errors; both inputs are
            // re-evaluated through RaiseCanExecuteChanged.
            ApplySettingsCommand = new Command(ExecuteApplySettingAsync, () => HasUnsavedChanges && !HasErrorsOnvif);
            _settingsDescriptor.Restarted += DescriptorOnRestarted;
            _settingsDescriptor.Stopped += DescriptorOnStopped;
        }

        /// <summary>
        /// A change to HasErrorsOnvif, whether from an editor or from code, re-queries the apply
        /// command so the button state follows the flag.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(HasErrorsOnvif))
            {
                ApplySettingsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Releases and disposes the old editors before building new ones, so handlers are not left
        /// on editors that are thrown away. SelectedIndex is set to 0 even when there are no
        /// encoders.
        /// </summary>
        private void InitEncoders()
        {
            UnsubscribeEncoderPropertiesChanged();
            Encoders = new ObservableCollection<VideoEncoderSettingsViewModel>();
            if (EncodersProxy != null)
            {
                foreach (VideoEncoderSettings encoder in EncodersProxy)
                {
                    VideoEncoderSettingsViewModel vm = new VideoEncoderSettingsViewModel(encoder);
                    vm.PropertyChanged += VmOnPropertyChanged;
                    Encoders.Add(vm);
                }
            }
            SelectedIndex = 0;
        }

        /// <summary>
        /// Only an editor's HasErrorsOnvif change matters here; the unsaved-changes check runs
        /// first, so the command re-query at the end sees both flags up to date.
        /// </summary>
        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, nameof(HasErrorsOnvif), StringComparison.Ordinal))
            {
                Model.CheckForUnsavedChanges();
                if (sender is VideoEncoderSettingsViewModel vm)
                {
                    // The screen's error flag is set while any editor still reports an
                    // error.
                    HasErrorsOnvif = Encoders.Any(x => x.HasErrorsOnvif);
                }
                ApplySettingsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The load is cancelled after 8 seconds or by a stop or close through the linked token.
        /// Any cancellation is reported as an answer timeout, and any other failure is shown with
        /// its message, leaving Model unset.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            _lifetime = new CancellationTokenSource();
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8)))
            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token))
            {
                IsLoadInProgress = true;
                try
                {
                    var channel = _settingsDescriptor.Channel;
                    var onvifConnectionSettings = channel.CreateOnvifConnectionSettings();
                    // The connection settings are disposed once the model is built, so the model
                    // must not depend on them afterwards.
                    using (onvifConnectionSettings)
                    {
                        var model = await channel.CreateOnvifCameraEncodersSettingsAsync(
                            onvifConnectionSettings, _traceSystem.Trace, combined.Token);
                        Model = model;
                        InitEncoders();
                    }
                }
                catch (OperationCanceledException)
                {
                    MessageQueue.Enqueue($"{Localization.GetSettingError}: {Localization.OnvifAnswerTimeoutError}");
                }
                catch (Exception ex)
                {
                    MessageQueue.Enqueue($"{Localization.GetSettingError}: {ex.Message}");
                }
                finally
                {
                    IsLoadInProgress = false;
                }
            }

            // Runs after the load whether it succeeded or failed, so validation is no longer held
            // back until the first save.
            DeferValidationUntilFirstSaveCall = false;
        }

        /// <summary>
        /// Unsubscribes first so a late Restarted cannot start a reload; then it cancels any
        /// running load or save and disposes the queue, the editors and the model.
        /// </summary>
        protected override Task CloseAsync()
        {
            _settingsDescriptor.Restarted -= DescriptorOnRestarted;
            _settingsDescriptor.Stopped -= DescriptorOnStopped;

            if (_lifetime != null)
            {
                _lifetime.Cancel();
                _lifetime.Dispose();
                _lifetime = null;
            }

            MessageQueue.Dispose();
            UnsubscribeEncoderPropertiesChanged();
            Model?.Dispose();
            return base.OnClosingAsync();
        }

        private void UnsubscribeEncoderPropertiesChanged()
        {
            if (Encoders != null && Encoders.Count > 0)
            {
                foreach (VideoEncoderSettingsViewModel encoder in Encoders)
                {
                    encoder.PropertyChanged -= VmOnPropertyChanged;
                    encoder.Dispose();
                }
                Encoders.Clear();
            }
        }

        /// <summary>
        /// Cancels and drops the lifetime source, so a load or save in progress ends through its
        /// linked token; nothing is reloaded until Restarted.
        /// </summary>
        private void DescriptorOnStopped(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Drops the current model before reloading; TaskWatcher observes the fire-and-forget load
        /// so its failures are reported.
        /// </summary>
        private void ExecuteRefresh()
        {
            Model?.Dispose();
            Model = null;
            TaskWatcher.Watch(InitializeAsync(), nameof(OnvifCameraEncodersSettingsViewModel) + ".InitializeAsync() failed.");
        }

        /// <summary>
        /// Returns at once without a model or while a save is running, which keeps a second click
        /// from starting a parallel save.
        /// </summary>
        private async void ExecuteApplySettingAsync()
        {
            if (Model == null || IsSaveInProgress)
            {
                return;
            }

            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8)))
            using (var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime?.Token ?? CancellationToken.None, timeout.Token))
            {
                IsSaveInProgress = true;
                try
                {
                    // InitEncoders resets the selection to 0, so the tab is remembered first. For
                    // example, with tab 2 selected and three encoders after the save, the
                    // selection goes back to 2; with only two encoders it stays at 0.
                    int selectedIndex = SelectedIndex;
                    await Model.SetAsync(_traceSystem.Trace, combined.Token);
                    InitEncoders();
                    if (SelectedIndex != selectedIndex && selectedIndex < Encoders.Count)
                    {
                        SelectedIndex = selectedIndex;
                    }
                }
                catch (Exception ex)
                {
                    MessageQueue.Enqueue($"{Localization.SetSettingError}: {ex.Message}");
                }
                finally
                {
                    IsSaveInProgress = false;
                }
            }
        }
    }
}
