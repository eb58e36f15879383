/*
 * Root view model for the camera settings pages. It builds one descriptor per page, all sharing
 * the root descriptor's channel. It forwards lifecycle events so that only the selected page is
 * running: changing the selection stops the old page and restarts the new one, and the root's own
 * `Stopped` or `Restarted` is passed on to the current selection. The root event handlers are
 * removed on close.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;

namespace TelreRex.Configurator.ViewModels
{
    public class OnvifCameraSettingsRootViewModel : ViewModelBase
    {
        /// <summary>
        /// Registers `OnSelectedSettingChanged` as the change callback, so every assignment to
        /// `SelectedSetting` drives the stop/restart handoff.
        /// </summary>
        public static readonly PropertyData SelectedSettingProperty = RegisterProperty<OnvifCameraSettingsRootViewModel, ISettingsDescriptor>(x => x.SelectedSetting, default(ISettingsDescriptor), OnSelectedSettingChanged);

        private readonly OnvifCameraSettingsRootDescriptor _descriptor;

        public ISettingsDescriptor SelectedSetting
        {
            get => GetValue<ISettingsDescriptor>(SelectedSettingProperty);
            set => SetValue(SelectedSettingProperty, value);
        }

        public ISettingsDescriptor[] Settings { get; }

        public OnvifCameraSettingsRootViewModel(OnvifCameraSettingsRootDescriptor descriptor)
        {
            _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            _descriptor.Restarted += DescriptorOnRestarted;
            _descriptor.Stopped += DescriptorOnStopped;

            var channel = _descriptor.Channel;
            
            // Each page descriptor is created once here and kept for the view model's lifetime,
            // all bound to the same channel.
            Settings = new ISettingsDescriptor[]
            {
                new OnvifCameraNetworkSettingsDescriptor(channel),
                new OnvifCameraEncodersSettingsDescriptor(channel),
                new OnvifCameraImagingSettingsDescriptor(channel),
                new PTZSettingsDescriptor(channel),
                new OnvifCameraServiceDescriptor(channel),
            };
        }

        protected override Task CloseAsync()
        {
            _descriptor.Restarted -= DescriptorOnRestarted;
            _descriptor.Stopped -= DescriptorOnStopped;
            return base.CloseAsync();
        }

        /// <summary>
        /// Switching from the network page to the service page calls `InvokeStopped` on the network
        /// descriptor and `InvokeRestarted` on the service descriptor. On the first selection the
        /// old value is null, so only the restart happens.
        /// </summary>
        private static void OnSelectedSettingChanged(OnvifCameraSettingsRootViewModel sender, AdvancedPropertyChangedEventArgs args)
        {
            if (args.OldValue is ISettingsDescriptor oldDescriptor)
                oldDescriptor.InvokeStopped();

            if (args.NewValue is ISettingsDescriptor newDescriptor)
                newDescriptor.InvokeRestarted();
        }

        /// <summary>
        /// Does nothing when no page is selected; pages that are not selected are already stopped.
        /// </summary>
        private void DescriptorOnStopped(object sender, EventArgs e)
        {
            SelectedSetting?.InvokeStopped();
        }

        private void DescriptorOnRestarted(object sender, EventArgs e)
        {
            SelectedSetting?.InvokeRestarted();
        }
    }
}
