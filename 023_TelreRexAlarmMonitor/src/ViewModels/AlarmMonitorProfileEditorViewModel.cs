/*
 * Backs an editor for an alarm monitor profile: a list of per-source alarm settings plus the grid
 * of the video panel. Each settings entry lives in Profile.Channels, and
 * ChannelsSettingsViewModels is built over that list with create and destroy callbacks. The add,
 * copy and replace paths change Profile.Channels first and then read the view-model collection, so
 * they depend on it having caught up by then. Drag and drop of server channels or camera pins onto
 * a list item either replaces that item's settings or sets its output channel, depending on the
 * name of the element that was hit. The grid commands keep the panel between 1 and 16 rows and
 * columns.
 */
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.AlarmMonitor.AlarmEvents;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelreRex.AlarmMonitor.ViewModels
{
    public class AlarmMonitorProfileEditorViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// Upper bounds checked by CanAddRow and CanAddColumn; the lower bound of 1 is hard-coded
        /// in the remove checks.
        /// </summary>
        private const int MaxRows = 16;
        private const int MaxColumns = 16;
        public static readonly PropertyData SelectedSettingsViewModelProperty = RegisterProperty<AlarmMonitorProfileEditorViewModel, AlarmMonitorBaseSettingsViewModel>(x => x.SelectedSettingsViewModel);
        public static readonly PropertyData IsTimeZoneSelectionEnabledProperty = RegisterProperty<AlarmMonitorProfileEditorViewModel, bool>(x => x.IsTimeZoneSelectionEnabled);

        public AlarmMonitorBaseSettingsViewModel SelectedSettingsViewModel
        {
            get { return GetValue<AlarmMonitorBaseSettingsViewModel>(SelectedSettingsViewModelProperty); }
            set { SetValue(SelectedSettingsViewModelProperty, value); }
        }

        public bool IsTimeZoneSelectionEnabled
        {
            get { return GetValue<bool>(IsTimeZoneSelectionEnabledProperty); }
            set { SetValue(IsTimeZoneSelectionEnabledProperty, value); }
        }
        /// <summary>
        /// A read-only wrapper over RetansionSecondsItems, so the offered choices are exactly those
        /// nine values.
        /// </summary>
        public ReadOnlyObservableCollection<int> AvailableRetentionSeconds { get; }

        public ObservableCollection<Schedule> AvailableSchedules { get; }
        public ObservableViewModelCollection<AlarmMonitorBaseSettingsViewModel, AlarmMonitorDeviceSettings> ChannelsSettingsViewModels { get; }

        public Command AddChannelSettingsCommand { get; }
        public Command RemoveChannelSettingsCommand { get; }
        public Command CopyChannelSettingsCommand { get; }
        public VideoPanel VideoPanel { get; }
        public Command AddRowCommand { get; }
        public Command RemoveRowCommand { get; }
        public Command AddColumnCommand { get; }
        public Command RemoveColumnCommand { get; }
        public AlarmMonitorProfile Profile { get; }
        private IViewModelFactory ViewModelFactory { get; }
        private IChannelsPinsProvider PinsProvider { get; }
        private IAnalyticsLinkService LinkService { get; }

        public IScheduleOptions ScheduleOptions { get; }

        /// <summary>
        /// Passes straight through to the profile and raises no property change of its own.
        /// </summary>
        public bool IsShowEvents
        {
            get => Profile.IsShowEvents;
            set => Profile.IsShowEvents = value;
        }

        private static readonly int[] RetansionSecondsItems = new int[] { 1, 2, 3, 5, 10, 15, 30, 45, 60 };

        /// <summary>
        /// Member names are matched, ignoring case, against the Name of the element a drop lands
        /// on. Source is 0, so it is also the result when no name matches.
        /// </summary>
        private enum DropTarget
        {
            Source = 0,
            Out = 1,
        }

        public AlarmMonitorProfileEditorViewModel(AlarmMonitorProfile profile, IViewModelFactory viewModelFactory, IChannelsPinsProvider pinsProvider, IScheduleOptions scheduleOptions, IAnalyticsLinkService linkService)
        {
            Profile = profile ?? throw new ArgumentNullException(nameof(profile));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
            LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));

            // The grid commands read and change VideoPanel.CellGrid, which starts from the
            // profile's cell grid.
            VideoPanel = VideoPanelFactory.CreateEmptyPanel("Тревожный вид", profile.CellGrid);

            AvailableRetentionSeconds = new ReadOnlyObservableCollection<int>(new ObservableCollection<int>(RetansionSecondsItems));
            // CreateAlarmMonitorChannelSettingsViewModel builds a view model for each model in
            // profile.Channels. DeleteAlarmMonitorBaseSettingsViewModel destroys view models
            // passed back to it.
            ChannelsSettingsViewModels = new ObservableViewModelCollection<AlarmMonitorBaseSettingsViewModel, AlarmMonitorDeviceSettings>(profile.Channels,
                CreateAlarmMonitorChannelSettingsViewModel, DeleteAlarmMonitorBaseSettingsViewModel);
            AvailableSchedules = new ObservableCollection<Schedule>(ScheduleOptions.Schedules);
            AddChannelSettingsCommand = new Command(ExecuteAddChannelSettingsCommand, CanExecuteAddChannelSettingsCommand);
            RemoveChannelSettingsCommand = new Command(ExecuteRemoveChannelSettingsCommand, CanExecuteRemoveChannelSettingsCommand);
            CopyChannelSettingsCommand = new Command(ExecuteCopyChannelSettingsCommand, CanExecuteCopyChannelSettingsCommand);
            AddRowCommand = new Command(AddRow, CanAddRow);
            RemoveRowCommand = new Command(RemoveRow, CanRemoveRow);
            AddColumnCommand = new Command(AddColumn, CanAddColumn);
            RemoveColumnCommand = new Command(RemoveColumn, CanRemoveColumn);
        }

        protected override Task CloseAsync()
        {
            // Clearing comes before Dispose so that the remaining view models go through the
            // delete callback before the collection is released.
            ChannelsSettingsViewModels.Clear();
            ChannelsSettingsViewModels.Dispose();
            return base.CloseAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Copy and remove are enabled only while a selection exists, so both must be
            // re-evaluated whenever it changes.
            if (e.PropertyName == nameof(SelectedSettingsViewModel))
            {
                RemoveChannelSettingsCommand.RaiseCanExecuteChanged();
                CopyChannelSettingsCommand.RaiseCanExecuteChanged();
            }
        }

        private bool CanExecuteCopyChannelSettingsCommand()
        {
            return SelectedSettingsViewModel != null;
        }

        private bool CanExecuteRemoveChannelSettingsCommand()
        {
            return SelectedSettingsViewModel != null;
        }

        private bool CanExecuteAddChannelSettingsCommand()
        {
            return true;
        }

        private void ExecuteCopyChannelSettingsCommand()
        {
            if (SelectedSettingsViewModel == null)
            {
                return;
            }

            // The clone goes to the end of the list and becomes the selection, leaving the
            // original entry untouched.
            var clonedSettings = SelectedSettingsViewModel.Model.Clone();
            Profile.Channels.Add(clonedSettings);
            SelectedSettingsViewModel = ChannelsSettingsViewModels.Last();
        }

        private void ExecuteAddChannelSettingsCommand()
        {
            // Adds a placeholder entry that is built into an empty-settings view model. A source
            // dropped on it later replaces it with real channel or pin settings.
            var newEmptySettings = new AlarmMonitorEmptySettings();
            Profile.Channels.Add(newEmptySettings);
            SelectedSettingsViewModel = ChannelsSettingsViewModels.Last();
        }

        private void ExecuteRemoveChannelSettingsCommand()
        {
            var currentSettings = SelectedSettingsViewModel;
            if (currentSettings == null)
            {
                return;
            }

            // The new selection is taken while the current view model is still in the collection,
            // and before its model is removed. If the returned index is out of range, the
            // selection is left as it is.
            var index = ChannelsSettingsViewModels.GetSelectedIndexAfterRemovingItem(currentSettings);
            if (index >= 0 && index < ChannelsSettingsViewModels.Count)
            {
                SelectedSettingsViewModel = ChannelsSettingsViewModels[index];
            }

            Profile.Channels.Remove(currentSettings.Model);
        }

        private void DeleteAlarmMonitorBaseSettingsViewModel(AlarmMonitorBaseSettingsViewModel viewModel)
        {
            CatelViewModelHelper.Destroy(viewModel);
        }

        private AlarmMonitorBaseSettingsViewModel CreateAlarmMonitorChannelSettingsViewModel(AlarmMonitorDeviceSettings model)
        {
            // A schedule id that matches none of ScheduleOptions.Schedules is overwritten on the
            // model itself with the empty Guid in "N" format. Building a view model can therefore
            // change the stored profile.
            if (ScheduleOptions.Schedules.All(x => x.ScheduleID != model.ScheduleID))
            {
                model.ScheduleID = Guid.Empty.ToString("N");
            }

            // Chooses the view-model type from the model's runtime type, checking channel settings
            // first and then pin settings. Any other settings type, such as
            // AlarmMonitorEmptySettings, falls through to the empty-settings view model.
            if (model is AlarmMonitorChannelSettings)
            {
                return ViewModelFactory.CreateViewModel<AlarmMonitorChannelSettingsViewModel>(model);
            }

            if (model is AlarmMonitorPinSettings)
            {
                return ViewModelFactory.CreateViewModel<AlarmMonitorPinSettingsViewModel>(model);
            }

            return ViewModelFactory.CreateViewModel<AlarmMonitorEmptySettingsViewModel>(model);
        }

        private bool CanAddRow()
        {
            return VideoPanel.CellGrid.GridHeight < MaxRows;
        }

        private bool CanRemoveRow()
        {
            return VideoPanel.CellGrid.GridHeight > 1;
        }

        private bool CanAddColumn()
        {
            return VideoPanel.CellGrid.GridWidth < MaxColumns;
        }

        private bool CanRemoveColumn()
        {
            return VideoPanel.CellGrid.GridWidth > 1;
        }

        /// <summary>
        /// Each grid change raises both commands of its axis, because one step can flip either
        /// limit. For example, removing a row at height 16 re-enables add, and adding a row at
        /// height 1 enables remove.
        /// </summary>
        private void AddRow()
        {
            VideoPanel.AddGridRow();

            AddRowCommand.RaiseCanExecuteChanged();
            RemoveRowCommand.RaiseCanExecuteChanged();
        }

        private void RemoveRow()
        {
            VideoPanel.RemoveGridRow();

            AddRowCommand.RaiseCanExecuteChanged();
            RemoveRowCommand.RaiseCanExecuteChanged();
        }

        private void AddColumn()
        {
            VideoPanel.AddGridColumn();

            AddColumnCommand.RaiseCanExecuteChanged();
            RemoveColumnCommand.RaiseCanExecuteChanged();
        }

        private void RemoveColumn()
        {
            VideoPanel.RemoveGridColumn();

            AddColumnCommand.RaiseCanExecuteChanged();
            RemoveColumnCommand.RaiseCanExecuteChanged();
        }

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // && binds tighter than ||, so a server channel must pass
            // CanAddChannelInUserListNoAdam, while any PinDragInfo is accepted. For other data,
            // Effects is not set here.
            if (dropInfo.Data is IServerChannel serverChannel && serverChannel.CanAddChannelInUserListNoAdam() || dropInfo.Data is PinDragInfo)
            {
                dropInfo.Effects = DragDropEffects.Move | DragDropEffects.Copy;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // Assumes the visual target is a FrameworkElement whose DataContext is a settings view
            // model; any other target makes these casts throw.
            var dropTargetElement = (FrameworkElement)dropInfo.VisualTarget;
            var settingViewModel = (AlarmMonitorBaseSettingsViewModel)dropTargetElement.DataContext;
            var dropTarget = GetDropTarget(dropTargetElement);

            if (dropInfo.Data is IServerChannel serverChannel && serverChannel.CanAddChannelInUserListNoAdam())
            {
                OnDropChannel(serverChannel, settingViewModel, dropTarget);
            }
            else if (dropInfo.Data is PinDragInfo pinInfo)
            {
                var marker = pinInfo.Marker;
                // A pin drag carries only a marker, so the pin is looked up through PinsProvider
                // before it is applied.
                var pin = PinsProvider.FindAnyPin(marker);
                OnDropPin(pin, settingViewModel, dropTarget);
            }
        }

        private void OnDropChannel(IServerChannel channel, AlarmMonitorBaseSettingsViewModel settingViewModel, DropTarget dropTarget)
        {
            if (!channel.CanAddChannelInUserListNoAdam())
            {
                return;
            }

            var settings = settingViewModel.Model;
            // A drop on the source part replaces the whole entry with channel settings. Retention
            // is kept, and an existing output marker is kept, otherwise the dropped channel's
            // marker is used. The sound is cleared and the event type comes from the channel's
            // modules. A drop anywhere else only sets the output channel of the existing view
            // model.
            if (dropTarget == DropTarget.Source)
            {
                var suitableEventType = GetSuitableEventType(channel);
                var newSetting = new AlarmMonitorChannelSettings
                {
                    AlarmRetentionSeconds = settings.AlarmRetentionSeconds,
                    OutputChannelMarker = settings.OutputChannelMarker ?? channel.Marker,
                    SourceChannelMarker = channel.Marker,
                    SoundName = null,
                    EventType = suitableEventType
                };
                // Selection is captured before the replace so that, afterwards, it can be moved to
                // the view model built for newSetting instead of the old one.
                var isSelected = SelectedSettingsViewModel == settingViewModel;
                ReplaceSettingsWithNew(settings, newSetting);

                if (isSelected)
                {
                    SelectedSettingsViewModel = ChannelsSettingsViewModels.FirstOrDefault(x => x.Model == newSetting);
                }
            }
            else
            {
                settingViewModel.SelectedOutputChannel = channel;
            }
        }

        private void OnDropPin(ICameraPin pin, AlarmMonitorBaseSettingsViewModel settingViewModel, DropTarget dropTarget)
        {
            var settings = settingViewModel.Model;
            if (dropTarget == DropTarget.Source)
            {
                // The source and output default to the camera part of the pin's marker. If the pin
                // has no marker, the source becomes null and the output keeps its old value or
                // null.
                Marker? cameraMarker = pin.Marker?.CropToCameraMarker();
                var newSetting = new AlarmMonitorPinSettings()
                {
                    AlarmRetentionSeconds = settings.AlarmRetentionSeconds,
                    OutputChannelMarker = settings.OutputChannelMarker ?? cameraMarker,
                    SourceChannelMarker = cameraMarker,
                    PinMarker = pin.Marker,
                    SoundName = settings.SoundName
                };

                // The event type carries over only from earlier pin settings. When replacing
                // channel or empty settings, it keeps AlarmMonitorPinSettings' own initial value.
                // Unlike a channel drop, the sound name is kept. A pin dropped on the output part
                // changes nothing.
                if (settings is AlarmMonitorPinSettings)
                {
                    newSetting.EventType = settings.EventType;
                }

                var isSelected = SelectedSettingsViewModel == settingViewModel;
                ReplaceSettingsWithNew(settings, newSetting);

                if (isSelected)
                {
                    SelectedSettingsViewModel = ChannelsSettingsViewModels.FirstOrDefault(x => x.Model == newSetting);
                }
            }
        }

        private static DropTarget GetDropTarget(FrameworkElement visualDropTargetElement)
        {
            // The TryParse result is ignored. On failure the out value is default(DropTarget),
            // which is Source, so "out" or "OUT" yields Out and any other name, including an empty
            // one, yields Source. Numeric text also parses, so "1" yields Out.
            Enum.TryParse<DropTarget>(visualDropTargetElement.Name, true, out var dropTarget);
            return dropTarget;
        }

        private void ReplaceSettingsWithNew(AlarmMonitorDeviceSettings oldSettings, AlarmMonitorDeviceSettings newSettings)
        {
            var channelsSettings = Profile.Channels;
            // oldSettings must be in Profile.Channels. It is replaced in place, so its position in
            // the list is unchanged.
            var index = channelsSettings.IndexOf(oldSettings);
            channelsSettings[index] = newSettings;
        }

        private IAlarmMonitorDeviceEventType GetSuitableEventType(IServerChannel channel)
        {
            var modules = LinkService.GetChannelModules(channel);
            var types = modules.GetSuitableEventTypes();
            // Uses the first suitable event type reported for the channel's modules, or a new
            // AlarmMonitorDeviceAlarmEventType when none is reported.
            if (types.Count > 0)
            {
                return types[0];
            }
            else
            {
                return new AlarmMonitorDeviceAlarmEventType();
            }
        }

        public void AddChannel(IServerChannel channel)
        {
            var eventType = GetSuitableEventType(channel);
            // Source and output both start as the channel itself. Retention, sound and schedule
            // are left at the settings' own initial values.
            var newSetting = new AlarmMonitorChannelSettings()
            {
                OutputChannelMarker = channel.Marker,
                SourceChannelMarker = channel.Marker,
                EventType = eventType
            };
            Profile.Channels.Add(newSetting);
            // Unlike AddPin, this makes the new entry the selection.
            SelectedSettingsViewModel = ChannelsSettingsViewModels.Last();
        }

        public void AddPin(ICameraPin cameraPin)
        {
            // As with a dropped pin, source and output are the camera part of the pin's marker, or
            // null when the pin has no marker. The selection is not changed here.
            Marker? cameraMarker = cameraPin.Marker?.CropToCameraMarker();
            var newSetting = new AlarmMonitorPinSettings()
            {
                SourceChannelMarker = cameraMarker,
                OutputChannelMarker = cameraMarker,
                PinMarker = cameraPin.Marker,
            };
            Profile.Channels.Add(newSetting);
        }
    }
}
