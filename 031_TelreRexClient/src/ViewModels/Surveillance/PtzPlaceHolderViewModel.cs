/*
 * Hosts either the PTZ controls view model or the PTZ settings view model for one PTZ session and
 * swaps between them: the controls' settings event switches to a new settings view model, and the
 * settings' back event switches to new controls. Each swap assigns the new view model first, then
 * unsubscribes and destroys the old one. Hot keys reach the controls only while they are showing,
 * and closing destroys the current child and then disposes the session.
 */
using System;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels.Surveillance
{
    public class PtzPlaceHolderViewModel : ViewModelBase
    {
        public static readonly PropertyData CurrentViewModelProperty = RegisterProperty<PtzPlaceHolderViewModel, ViewModelBase>(x => x.CurrentViewModel);

        private IPtzSession PtzSession { get; }
        private IViewModelFactory ViewModelFactory { get; }

        public ViewModelBase CurrentViewModel
        {
            get => GetValue<ViewModelBase>(CurrentViewModelProperty);
            private set => SetValue(CurrentViewModelProperty, value);
        }

        public PtzPlaceHolderViewModel(
            IPtzSession ptzSession,
            IViewModelFactory viewModelFactory)
        {
            PtzSession = ptzSession ?? throw new ArgumentNullException(nameof(ptzSession));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            CurrentViewModel = CreateControlsVm();
        }

        protected override System.Threading.Tasks.Task CloseAsync()
        {
            CloseViewModel(CurrentViewModel);
            CurrentViewModel = null;
            // The session is disposed last, after the current child has been torn down.
            PtzSession.Dispose();
            return base.CloseAsync();
        }
        
        private ViewModelBase CreateControlsVm()
        {
            PtzControlsViewModel viewModel = ViewModelFactory.CreateViewModel<PtzControlsViewModel>(PtzSession);
            viewModel.SettingsDialogInvoked += OnSettingsDialogInvoked;
            return viewModel;
        }

        private ViewModelBase CreateSettingsVm()
        {
            var viewModel = ViewModelFactory.CreateViewModel<PtzSettingsViewModel>(PtzSession);
            viewModel.BackCommandInvoked += OnBackCommandInvoked;
            return viewModel;
        }

        private void OnBackCommandInvoked(object sender, EventArgs e)
        {
            var oldViewModel = CurrentViewModel;
            CurrentViewModel = CreateControlsVm();
            CloseViewModel(oldViewModel);
        }

        private void OnSettingsDialogInvoked(object sender, EventArgs e)
        {
            var oldViewModel = CurrentViewModel;
            CurrentViewModel = CreateSettingsVm();
            CloseViewModel(oldViewModel);
        }

        /// <summary>
        /// Handlers are detached by type before destruction so that events from a discarded child
        /// no longer reach this host.
        /// </summary>
        private void CloseViewModel(IViewModel viewModel)
        {
            if (viewModel is PtzControlsViewModel ptzControls)
            {
                ptzControls.SettingsDialogInvoked -= OnSettingsDialogInvoked;
            }
            else if (viewModel is PtzSettingsViewModel ptzSettings)
            {
                ptzSettings.BackCommandInvoked -= OnBackCommandInvoked;
            }
            UICommon.CatelViewModelHelper.Destroy(viewModel);
        }

        /// <summary>
        /// While the settings view model is showing, hot keys are ignored.
        /// </summary>
        public void OnHotKeyPressed(HotKeyEventArgs e)
        {
            if (CurrentViewModel is PtzControlsViewModel ptzVm)
            {
                ptzVm.OnHotKeyPressed(e);
            }
        }
        
        public void OnHotKeyReleased(HotKeyEventArgs e)
        {
            if (CurrentViewModel is PtzControlsViewModel ptzVm)
            {
                ptzVm.OnHotKeyReleased(e);
            }
        }
    }
}
