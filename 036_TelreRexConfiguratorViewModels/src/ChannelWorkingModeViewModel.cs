/*
 * Edits a channel's recording working mode: it holds an editable model built by the settings
 * descriptor, saves it on demand, and watches time-zone settings for changes made elsewhere. Start
 * builds a fresh model and a fresh watcher, and Stop detaches and disposes the watcher. Both run
 * from the constructor, the commands and the descriptor's Restarted and Stopped events. A save
 * runs with the watcher stopped and recreates the watcher afterwards unless the view model is
 * closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.Logging;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.Common;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Settings;

namespace TelreRex.Configurator.ViewModels
{
    public class ChannelWorkingModeViewModel : ViewModelBase, ISettingsViewModel
    {
        private readonly IChannelWorkingModeSettingsDescriptor _settingsDescriptor;
        private readonly ITraceSystem _traceSystem;
        /// <summary>
        /// Cancelled in CloseAsync. Its token goes to every save, and a save that ends after
        /// cancellation skips re-creating the watcher.
        /// </summary>
        private readonly CancellationTokenSource _lifetime;
        /// <summary>
        /// Replaced by Start and after each save. Stop unsubscribes and disposes it but leaves the
        /// reference in place.
        /// </summary>
        private IPropertyWatcher _timeZonesWatcher;

        #region Properties

        public static readonly PropertyData ModelProperty =
            RegisterProperty<ChannelWorkingModeViewModel, IChannelWorkingMode>(x => x.Model);

        [Model(SupportIEditableObject = false)]
        public IChannelWorkingMode Model
        {
            get { return GetValue<IChannelWorkingMode>(ModelProperty); }
            private set { SetValue(ModelProperty, value); }
        }

        public static readonly PropertyData HasUnsavedChangesProperty =
            RegisterProperty<ChannelWorkingModeViewModel, bool>(x => x.HasUnsavedChanges);

        /// <summary>
        /// One-way mapping: the value flows from the model into this property, which has no setter
        /// of its own.
        /// </summary>
        [ViewModelToModel("", "", Mode = ViewModelToModelMode.OneWay)]
        public bool HasUnsavedChanges
        {
            get => GetValue<bool>(HasUnsavedChangesProperty);
        }

        public static readonly PropertyData HasExternalChangesProperty =
            RegisterProperty<ChannelWorkingModeViewModel, bool>(x => x.HasExternalChanges);

        [ViewModelToModel("", "", Mode = ViewModelToModelMode.OneWay)]
        public bool HasExternalChanges
        {
            get => GetValue<bool>(HasExternalChangesProperty);
        }

        public static readonly PropertyData HasTimeZonesExternalChangesProperty =
            RegisterProperty<ChannelWorkingModeViewModel, bool>(x => x.HasTimeZonesExternalChanges);

        /// <summary>
        /// Not mapped to the model. It is set only by the watcher callback and cleared only by
        /// Start, so it stays true after a save until the next Start.
        /// </summary>
        public bool HasTimeZonesExternalChanges
        {
            get => GetValue<bool>(HasTimeZonesExternalChangesProperty);
            private set => SetValue(HasTimeZonesExternalChangesProperty, value);
        }

        #endregion

        public Command ApplySettingsCommand { get; }

        public Command RefreshSettingsCommand { get; }

        public static readonly PropertyData TimeZoneModesProperty =
            RegisterProperty<ChannelWorkingModeViewModel, IReadOnlyList<ITimeZoneRecordingSettings>>(x => x.TimeZoneModes);

        [ViewModelToModel("", "", Mode = ViewModelToModelMode.OneWay)]
        public IReadOnlyList<ITimeZoneRecordingSettings> TimeZoneModes
        {
            get { return GetValue<IReadOnlyList<ITimeZoneRecordingSettings>>(TimeZoneModesProperty); }
        }

        public static readonly PropertyData AnalyticFramePreemptionProperty =
            RegisterProperty<ChannelWorkingModeViewModel, TimeSpan?>(x => x.AnalyticFramePreemption);

        /// <summary>
        /// Two-way mapping, unlike the neighbouring properties, so edits made here are written back
        /// to the model.
        /// </summary>
        [ViewModelToModel("", "")]
        public TimeSpan? AnalyticFramePreemption
        {
            get { return GetValue<TimeSpan?>(AnalyticFramePreemptionProperty); }
            set { SetValue(AnalyticFramePreemptionProperty, value); }
        }

        public static readonly PropertyData PrerecordingPossibleValuesProperty =
            RegisterProperty<ChannelWorkingModeViewModel, IReadOnlyList<TimeSpan>>(x => x.PrerecordingPossibleValues);

        [ViewModelToModel("", "", Mode = ViewModelToModelMode.OneWay)]
        public IReadOnlyList<TimeSpan> PrerecordingPossibleValues
        {
            get => GetValue<IReadOnlyList<TimeSpan>>(PrerecordingPossibleValuesProperty);
        }

        public SnackbarMessageQueue MessageQueue { get; }

        public ChannelWorkingModeViewModel(IChannelWorkingModeSettingsDescriptor settingsDescriptor,
            ITraceSystem traceSystem)
        {
            _traceSystem = traceSystem ?? throw new ArgumentNullException(nameof(traceSystem));
            _settingsDescriptor = settingsDescriptor ?? throw new ArgumentNullException(nameof(settingsDescriptor));
            _settingsDescriptor.Restarted += this.OnSettingsDescriptorRestarted;
            _settingsDescriptor.Stopped += this.OnSettingsDescriptorStopped;
            _lifetime = new CancellationTokenSource();
            MessageQueue = new SnackbarMessageQueue();
            // Apply is enabled only while the model reports unsaved changes. Refresh just calls
            // Start, which discards the current model, and is enabled when either the model or the
            // time-zone watcher reports an outside change.
            ApplySettingsCommand = new Command(async () => { await ExecuteApplySettingAsync(_lifetime.Token); },
                () => HasUnsavedChanges);
            RefreshSettingsCommand = new Command(this.Start,
                () => HasExternalChanges || HasTimeZonesExternalChanges);
            // Runs after the commands exist, so the first model and watcher are in place as soon
            // as construction returns.
            Start();
        }

        protected override async Task CloseAsync()
        {
            // Events are unhooked first, so a Restarted event that arrives during close cannot
            // build a new model and watcher after disposal.
            _settingsDescriptor.Restarted -= this.OnSettingsDescriptorRestarted;
            _settingsDescriptor.Stopped -= this.OnSettingsDescriptorStopped;
            this.Stop();
            Model?.Dispose();
            // Cancelling makes a save that is still running skip re-creating the watcher in its
            // finally block.
            _lifetime.Cancel();
            _lifetime.Dispose();
            MessageQueue.Dispose();
            await base.CloseAsync();
        }

        private void OnSettingsDescriptorRestarted(object? sender, EventArgs eventArgs) => this.Start();
        private void OnSettingsDescriptorStopped(object? sender, EventArgs eventArgs) => this.Stop();

        private async Task ExecuteApplySettingAsync(CancellationToken cancellationToken)
        {
            // The watcher is stopped for the whole save, so time-zone changes seen while saving do
            // not set HasTimeZonesExternalChanges.
            this.Stop();
            try
            {
                await Model.SaveAsync(_traceSystem.Trace, cancellationToken);
            }
            catch (AggregateException exception)
            {
                foreach (var innerException in exception.InnerExceptions)
                {
                    MessageQueue.Enqueue(Localization.SetSettingError + ": " + innerException.Message);
                }
            }
            catch (Exception exception)
            {
                MessageQueue.Enqueue(Localization.SetSettingError + ": " + exception.Message);
            }
            finally
            {
                // Skipped once the view model is closing, so no watcher is left subscribed after
                // CloseAsync.
                if (!cancellationToken.IsCancellationRequested)
                {
                    _timeZonesWatcher = _settingsDescriptor.CreateTimeZonesSettingsWatcher();
                    _timeZonesWatcher.PropertyChanged += TimeZonesWatcherOnPropertyChanged;
                }
            }
        }

        private void Start()
        {
            // The previous model is disposed before it is replaced. On the first call Model is
            // still null, so nothing is disposed.
            Model?.Dispose();
            Model = _settingsDescriptor.CreateChannelRecordingSettings();
            HasTimeZonesExternalChanges = false;
            // Start stops the previous watcher before replacing it, so the old watcher does not
            // keep firing.
            this.Stop();
            _timeZonesWatcher = _settingsDescriptor.CreateTimeZonesSettingsWatcher();
            _timeZonesWatcher.PropertyChanged += TimeZonesWatcherOnPropertyChanged;

        }

        private void Stop()
        {
            // Null only before the first Start. The reference is never cleared, so later calls act
            // on the last watcher again.
            if (_timeZonesWatcher != null)
            {
                _timeZonesWatcher.PropertyChanged -= TimeZonesWatcherOnPropertyChanged;
                _timeZonesWatcher.Dispose();
            }
        }

        private void TimeZonesWatcherOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any property change on the watcher counts as an outside change and makes the Refresh
            // command's condition true.
            HasTimeZonesExternalChanges = true;
        }
    }
}
