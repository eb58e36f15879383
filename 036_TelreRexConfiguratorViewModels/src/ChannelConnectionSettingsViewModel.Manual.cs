using Catel.MVVM;
using TelreRex.Configurator.SDK.Models;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels
{
    public partial class ChannelConnectionSettingsViewModel
    {
        private void RefreshManualViewModel() => RefreshManualViewModel(null);

        /// <summary>
        /// Makes the channel's manual settings anew, read through the current connection point, as
        /// RefreshConnectionPointSettingsViewModel does for that one. Settings read from the camera
        /// over ONVIF (and written to the channel by its dialog) become their baseline. The new view
        /// model is published and subscribed before the old one is detached and closed.
        /// </summary>
        private void RefreshManualViewModel(IChannelOnvifSettings onvifSettings)
        {
            var oldManualSettingsViewModel = ManualSettingsViewModel;
            var settings = _settingsDescriptor.CreateManualSettings(_modelsDescriptions, ConnectionPointSettingsViewModel.Model, _reporter);
            if (onvifSettings is not null)
                settings.GrabPropertiesFrom(onvifSettings);
            var manualSettingsViewModel = _viewModelFactory.CreateViewModel<ChannelManualSettingsViewModel>(
                new ChannelManualSettingsViewModel.ConstructorArgs(settings, _modelsDescriptions, SetCredentials), null);

            ManualSettingsViewModel = manualSettingsViewModel;
            CheckHasUnsavedChanges();
            CheckHasExternalChanges();
            manualSettingsViewModel.PropertyChanged += ManualSettingsViewModelOnPropertyChanged;

            if (oldManualSettingsViewModel is not null)
            {
                oldManualSettingsViewModel.PropertyChanged -= ManualSettingsViewModelOnPropertyChanged;
                TaskWatcher.Watch(oldManualSettingsViewModel.CancelAndCloseViewModelAsync(), $"{oldManualSettingsViewModel}.CancelAndCloseViewModelAsync() failed");
            }
        }
    }
}
