/*
 * Edits the auto-show times of a video panel profile. Profile.Times holds the entries and
 * AutoShowSettingsViewModels mirrors it with one view model each, created by
 * CreateVideoPanelSettingsViewModel and handed to DeleteVideoPanelSettingsViewModel on removal.
 * The add, copy and remove commands change Profile.Times and set the selection themselves, as no
 * collection-changed handler is attached here. VideoPanelsDropHandler reorders entries by drag and
 * drop, and CloseAsync empties and disposes the mirror before the base close.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel.ViewModels
{
    public class VideoPanelProfileShowEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed second values offered for an entry; AvailableShowSeconds wraps a copy of them in a
        /// read-only collection, so the view cannot change the choices.
        /// </summary>
        public static readonly int[] ShowSecondsItems = [ 5, 10, 15, 30, 45, 60 ];

        public static readonly PropertyData SelectedSettingsViewModelProperty = 
            RegisterProperty<VideoPanelProfileShowEditorViewModel, VideoPanelAutoShowSettingsViewModel>(
                x => x.SelectedSettingsViewModel);

        public VideoPanelAutoShowSettingsViewModel SelectedSettingsViewModel
        {
            get => GetValue<VideoPanelAutoShowSettingsViewModel>(SelectedSettingsViewModelProperty);
            set => SetValue<VideoPanelAutoShowSettingsViewModel>(SelectedSettingsViewModelProperty, value, true);
        }


        public ReadOnlyObservableCollection<int> AvailableShowSeconds { get; }

        public ObservableCollection<Schedule> AvailableSchedules { get; }

        public ObservableViewModelCollection<VideoPanelAutoShowSettingsViewModel, VideoPanelAutoShowSettings> AutoShowSettingsViewModels { get; }

        public Command AddSettingsCommand { get; }

        public Command RemoveSettingsCommand { get; }

        public Command CopySettingsCommand { get; }


        /// <summary>
        /// Each editor gets its own drop handler, which moves entries within
        /// AutoShowSettingsViewModels.
        /// </summary>
        public VideoPanelsAutoShowDropHandler VideoPanelsDropHandler { get; } = new VideoPanelsAutoShowDropHandler();

        public VideoPanelProfile Profile { get; }

        private IViewModelFactory ViewModelFactory { get; }

        private IScheduleOptions ScheduleOptions { get; }

        public VideoPanelProfileShowEditorViewModel(VideoPanelProfile profile,
            IViewModelFactory viewModelFactory, IScheduleOptions scheduleOptions)
        {
            Profile = profile ?? throw new ArgumentNullException(nameof(profile));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));

            AvailableShowSeconds = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(ShowSecondsItems));

            AutoShowSettingsViewModels = new ObservableViewModelCollection<VideoPanelAutoShowSettingsViewModel, VideoPanelAutoShowSettings>(profile.Times,
                CreateVideoPanelSettingsViewModel, DeleteVideoPanelSettingsViewModel);

            // Copied once from ScheduleOptions.Schedules; later changes to the options are not
            // reflected here.
            AvailableSchedules = new ObservableCollection<Schedule>(ScheduleOptions.Schedules);

            AddSettingsCommand = new Command(ExecuteAddSettingsCommand, CanExecuteAddSettingsCommand);
            RemoveSettingsCommand = new Command(ExecuteRemove, CanExecuteRemoveSettingsCommand);
            CopySettingsCommand = new Command(ExecuteCopySettingsCommand, CanExecuteCopySettingsCommand);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Keeps remove and copy enabled only while an entry is selected.
            if (e.PropertyName == nameof(SelectedSettingsViewModel))
            {
                RemoveSettingsCommand.RaiseCanExecuteChanged();
                CopySettingsCommand.RaiseCanExecuteChanged();
            }
        }


        private bool CanExecuteCopySettingsCommand()
        {
            return SelectedSettingsViewModel != null;
        }

        private bool CanExecuteRemoveSettingsCommand()
        {
            return SelectedSettingsViewModel != null;
        }

        private bool CanExecuteAddSettingsCommand()
        {
            return true;
        }


        private void ExecuteCopySettingsCommand()
        {
            if (SelectedSettingsViewModel == null)
            {
                return;
            }

            // Appends a clone of the selected entry and selects it; Last is the clone's view model
            // only if the mirror has appended it by the time Add returns.
            var newSettings = SelectedSettingsViewModel.Model.Clone();
            Profile.Times.Add(newSettings);

            SelectedSettingsViewModel = AutoShowSettingsViewModels.Last();
        }

        private void ExecuteAddSettingsCommand()
        {
            // New entries start from default auto-show settings and are selected at once.
            var newSettings = new VideoPanelAutoShowSettings();
            Profile.Times.Add(newSettings);

            SelectedSettingsViewModel = AutoShowSettingsViewModels.Last();
        }

        private void ExecuteRemove()
        {
            var vm = SelectedSettingsViewModel;
            if (vm == null)
            {
                return;
            }

            // Picks the neighbour to select while vm is still listed, then removes its model; an
            // out-of-range index leaves the selection unchanged.
            var index = AutoShowSettingsViewModels.GetSelectedIndexAfterRemovingItem(vm);
            if (index >= 0 && index < AutoShowSettingsViewModels.Count)
            {
                SelectedSettingsViewModel = AutoShowSettingsViewModels[index];
            }

            Profile.Times.Remove(vm.Model);
        }

        /// <summary>
        /// Passed to the mirror as its delete callback; destroys the view model it is given.
        /// </summary>
        private static void DeleteVideoPanelSettingsViewModel(VideoPanelAutoShowSettingsViewModel viewModel)
        {
            viewModel.Destroy();
        }

        private VideoPanelAutoShowSettingsViewModel CreateVideoPanelSettingsViewModel(VideoPanelAutoShowSettings model)
        {
            // An unknown ScheduleID, or any ScheduleID when there are no schedules, is reset to
            // the empty Guid in N format before the view model is built.
            if (ScheduleOptions.Schedules.All(x => x.ScheduleID != model.ScheduleID))
            {
                model.ScheduleID = Guid.Empty.ToString("N");
            }

            return ViewModelFactory.CreateViewModel<VideoPanelAutoShowSettingsViewModel>(model);
        }

        
        protected override Task CloseAsync()
        {
            // The mirror is emptied before it is disposed, and both happen before the base close
            // runs.
            AutoShowSettingsViewModels.Clear();
            AutoShowSettingsViewModels.Dispose();

            return base.CloseAsync();
        }
    }
}
