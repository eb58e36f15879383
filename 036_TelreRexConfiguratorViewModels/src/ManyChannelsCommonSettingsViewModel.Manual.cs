using Catel.MVVM;
using TelreRex.UICommon;

namespace TelreRex.Configurator.ViewModels
{
    public partial class ManyChannelsCommonSettingsViewModel
    {
        /// <summary>
        /// Makes the manual settings of the channels anew, read through the current connection
        /// point, as RefreshConnectionPointSettingsViewModel does for that one: the new view model is
        /// published and subscribed before the old one is detached and closed.
        /// </summary>
        private void RefreshManualViewModel()
        {
            var oldManualSettingsViewModel = ManualSettingsViewModel;
            var settings = _settingsDescriptor.CreateManualSettings(_descriptionsService, ConnectionPointSettingsViewModel.Model, _reporter);
            var manualSettingsViewModel = _viewModelFactory.CreateViewModel<ChannelManualSettingsViewModel>(
                new ChannelManualSettingsViewModel.ConstructorArgs(settings, _descriptionsService, SetCredentials));

            ManualSettingsViewModel = manualSettingsViewModel;
            CheckHasUnsavedChanges();
            CheckHasExternalChanges();
            manualSettingsViewModel.PropertyChanged += ManualSettingsViewModelOnPropertyChanged;

            if (oldManualSettingsViewModel is not null)
            {
                oldManualSettingsViewModel.PropertyChanged -= ManualSettingsViewModelOnPropertyChanged;
                oldManualSettingsViewModel
                    .CancelAndCloseViewModelAsync()
                    .Watch($"{oldManualSettingsViewModel}.CancelAndCloseViewModelAsync() failed");
            }
        }
    }
}
