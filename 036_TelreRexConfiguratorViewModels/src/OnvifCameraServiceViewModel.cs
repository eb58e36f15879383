/*
 * View model for a camera service page that sends a reboot request to the camera and shows the
 * answer or error in a snackbar queue. A cancellation source (`_lifetime`) is tied to the
 * descriptor's lifecycle. `InitializeAsync` and each `Restarted` event create it, while `Stopped`
 * and `CloseAsync` cancel it, dispose it and set it to null. Each reboot runs under a token linked
 * to that source and to an 8-second timeout, so leaving the page or a slow camera cancels the
 * request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using MaterialDesignThemes.Wpf;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.ConfiguratorCore.Services;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels
{
    public class OnvifCameraServiceViewModel : ViewModelBase
    {
        public static readonly PropertyData IsSaveInProgressProperty = RegisterProperty<OnvifCameraNetworkSettingsViewModel, bool>(x=>x.IsSaveInProgress);
        
        /// <summary>
        /// True only while `ExecuteRebootCommand` awaits the camera, so repeated clicks are
        /// dropped; it can be set only from inside this class.
        /// </summary>
        public bool IsSaveInProgress
        {
            get => GetValue<bool>(IsSaveInProgressProperty);
            private set => SetValue(IsSaveInProgressProperty, value);
        }
        
        private readonly OnvifCameraServiceDescriptor _settingsDescriptor;
        private readonly ITraceSystem _traceSystem;
        /// <summary>
        /// Null means the page is stopped or closed, and no reboot can start until `Restarted`
        /// creates a new one.
        /// </summary>
        private CancellationTokenSource _lifetime;

        public Command RebootCommand { get; }

        public SnackbarMessageQueue MessageQueue { get; }

        public OnvifCameraServiceViewModel(OnvifCameraServiceDescriptor settingsDescriptor, ITraceSystem traceSystem)
        {
            _settingsDescriptor = settingsDescriptor;
            _traceSystem = traceSystem;
            MessageQueue = new SnackbarMessageQueue();
            RebootCommand = new Command(ExecuteRebootCommand);

            // These handlers are removed in `CloseAsync`; without that, the descriptor would keep
            // calling into a closed view model.
            _settingsDescriptor.Restarted += DescriptorOnRestarted;
            _settingsDescriptor.Stopped += DescriptorOnStopped;
        }

        protected override Task InitializeAsync()
        {
            _lifetime = new CancellationTokenSource();
            
            return Task.CompletedTask;
        }

        protected override Task CloseAsync()
        {
            _settingsDescriptor.Restarted -= DescriptorOnRestarted;
            _settingsDescriptor.Stopped -= DescriptorOnStopped;
            
            // `Stopped` may already have cancelled and cleared the source, so the null check
            // avoids disposing it twice.
            if (_lifetime != null)
            {
                _lifetime.Cancel();
                _lifetime.Dispose();
                _lifetime = null;
            }

            MessageQueue.Dispose();
            
            return base.CloseAsync();
        }
        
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
            // Reuses `InitializeAsync` to create a fresh lifetime source after a stop, so the
            // reboot command works again.
            TaskWatcher.Watch(InitializeAsync(), "OnvifCameraServiceViewModel.InitializeAsync() failed.");
        }

        /// <summary>
        /// Being `async void`, this method has no caller that could observe an exception, so every
        /// failure is caught below and shown as a message.
        /// </summary>
        private async void ExecuteRebootCommand()
        {
            // Repeated clicks are ignored while a reboot is still running, and so are clicks
            // after the page stopped or closed.
            if (IsSaveInProgress || _lifetime == null)
                return;
            
            // The request ends at whichever comes first: 8 seconds passing, or the page being
            // stopped or closed.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(8));
            using var combined = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token, timeout.Token);
            
            IsSaveInProgress = true;

            try
            {
                // The connection settings are disposed when the `try` block ends, after the
                // awaited reboot call has finished.
                using var onvifConnectionSettings = _settingsDescriptor.Channel.CreateOnvifConnectionSettings();
                var result = await _settingsDescriptor.Channel.OnvifCameraSystemRebootAsync(onvifConnectionSettings, _traceSystem.Trace, combined.Token);
                MessageQueue.Enqueue(Localization.OnvifCameraAnswer + ": " + result);
            }
            catch (Exception e)
            {
                // Any exception from building the settings or from the reboot call is reported
                // here instead of being rethrown.
                MessageQueue.Enqueue(Localization.OnvifCameraError + ": " + e.Message);
            }
            finally
            {
                // Cleared in `finally` so a failed or cancelled reboot does not leave the command
                // blocked.
                IsSaveInProgress = false;
            }
        }
    }
}
