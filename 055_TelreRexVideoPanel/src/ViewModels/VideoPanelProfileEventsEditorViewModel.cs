/*
 * Edits the list of per-channel event settings held in a video panel profile. Profile.Channels
 * holds the data and ChannelsSettingsViewModels mirrors it with one view model per entry, built by
 * CreateVideoPanelChannelSettingsViewModel, which picks the view model by the entry's runtime
 * type. The add, copy and remove commands and drag-and-drop all change Profile.Channels, never the
 * mirror, and the selection follows them. A handler on Channels.CollectionChanged selects the
 * newest entry after an add, remove picks a neighbour first, and drops reselect the replacing
 * entry. Dispose detaches that handler.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using TelreRex.VideoPanel.Profile;
using TelreRex.VideoPanel.VideoPanelEvents;

namespace TelreRex.VideoPanel.ViewModels
{
    public class VideoPanelProfileEventsEditorViewModel : ViewModelBase, IDropTarget, IDisposable
    {
        /// <summary>
        /// Catel-registered backing for SelectedSettingsViewModel; its changes reach
        /// OnPropertyChanged, which refreshes the remove and copy commands.
        /// </summary>
        public static readonly PropertyData SelectedSettingsViewModelProperty =
            RegisterProperty<VideoPanelProfileEventsEditorViewModel, VideoPanelBaseSettingsViewModel>(
                x => x.SelectedSettingsViewModel);

        public VideoPanelBaseSettingsViewModel SelectedSettingsViewModel
        {
            get => GetValue<VideoPanelBaseSettingsViewModel>(SelectedSettingsViewModelProperty);
            set => SetValue<VideoPanelBaseSettingsViewModel>(SelectedSettingsViewModelProperty, value, true);
        }

        /// <summary>
        /// Copied once from ScheduleOptions.Schedules at construction, so schedules added to the
        /// options later do not show up here.
        /// </summary>
        public ObservableCollection<Schedule> AvailableSchedules { get; }

        public ObservableCollection<VideoPanelBaseSettingsViewModel> ChannelsSettingsViewModels { get; }

        public Command AddChannelSettingsCommand { get; }

        public Command RemoveChannelSettingsCommand { get; }

        public Command CopyChannelSettingsCommand { get; }

        public VideoPanelProfile Profile { get; }

        private IViewModelFactory ViewModelFactory { get; }

        private IChannelsPinsProvider PinsProvider { get; }

        private IScheduleOptions ScheduleOptions { get; }

        private IAnalyticsLinkService LinkService { get; }

        public VideoPanelProfileEventsEditorViewModel(VideoPanelProfile profile, IViewModelFactory viewModelFactory,
            IChannelsPinsProvider pinsProvider, IScheduleOptions scheduleOptions,
            IAnalyticsLinkService linkService)
        {
            Profile = profile ?? throw new ArgumentNullException(nameof(profile));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            PinsProvider = pinsProvider ?? throw new ArgumentNullException(nameof(pinsProvider));
            ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));
            LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));

            // Holds one view model per entry of profile.Channels, made by the factory method
            // below; it is built before the CollectionChanged subscription at the end of the
            // constructor.
            ChannelsSettingsViewModels = new ObservableViewModelCollection<VideoPanelBaseSettingsViewModel, VideoPanelDeviceSettings>(
                profile.Channels, CreateVideoPanelChannelSettingsViewModel, DeleteVideoPanelBaseSettingsViewModel);

            AvailableSchedules = new ObservableCollection<Schedule>(ScheduleOptions.Schedules);

            AddChannelSettingsCommand = new Command(ExecuteAddChannelSettingsCommand, CanExecuteAddChannelSettingsCommand);
            RemoveChannelSettingsCommand = new Command(ExecuteRemoveChannelSettingsCommand, CanExecuteRemoveChannelSettingsCommand);
            CopyChannelSettingsCommand = new Command(ExecuteCopyChannelSettingsCommand, CanExecuteCopyChannelSettingsCommand);

            Profile.Channels.CollectionChanged += ChannelsOnCollectionChanged;
        }

        /// <summary>
        /// Runs on every change to Profile.Channels but acts only on adds, which in this class
        /// always append, so the last mirrored view model is the new entry. This relies on the
        /// mirror already holding that view model when the handler runs, since Last throws on an
        /// empty sequence.
        /// </summary>
        private void ChannelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                SelectedSettingsViewModel = ChannelsSettingsViewModels.Last();
            }
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Re-evaluates the two commands that need a selection whenever the selection changes,
            // so their buttons enable and disable with it.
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
            // Adding is allowed at all times, even with no selection or an empty list.
            return true;
        }
        
        private void ExecuteCopyChannelSettingsCommand()
        {
            // The guard covers calls made without checking CanExecute first.
            if (SelectedSettingsViewModel == null)
            {
                return;
            }

            // The clone is appended to Profile.Channels; the collection-changed handler then
            // selects its view model.
            var newSettings = SelectedSettingsViewModel.Model.Clone();
            Profile.Channels.Add(newSettings);
        }

        private void ExecuteAddChannelSettingsCommand()
        {
            // New entries start as empty settings and get a view model from the factory by type
            // like any other entry.
            var newSettings = new VideoPanelEmptySettings();
            Profile.Channels.Add(newSettings);
        }

        private void ExecuteRemoveChannelSettingsCommand()
        {
            var vm = SelectedSettingsViewModel;
            if (vm == null)
            {
                return;
            }

            // The next selection is computed while vm is still in the mirror and set before the
            // model is removed, so the selection moves to a neighbour instead of a removed view
            // model; an index outside the list leaves the selection as it is.
            var index = ChannelsSettingsViewModels.GetSelectedIndexAfterRemovingItem(vm);
            if (index >= 0 && index < ChannelsSettingsViewModels.Count)
            {
                SelectedSettingsViewModel = ChannelsSettingsViewModels[index];
            }

            // Removing the model, not the view model, is what changes the profile.
            Profile.Channels.Remove(vm.Model);
        }

        private void DeleteVideoPanelBaseSettingsViewModel(VideoPanelBaseSettingsViewModel viewModel)
        {
        }

        private VideoPanelBaseSettingsViewModel CreateVideoPanelChannelSettingsViewModel(VideoPanelDeviceSettings model)
        {
            // An entry whose ScheduleID matches no known schedule, which is every entry when there
            // are no schedules, is reset to the empty Guid in N format (32 hex digits, no
            // hyphens); this writes to the model while its view model is being created.
            if (ScheduleOptions.Schedules.All(x => x.ScheduleID != model.ScheduleID))
            {
                model.ScheduleID = Guid.Empty.ToString("N");
            }

            // Chooses by runtime type: channel settings and pin settings get their own view
            // models, and anything else, including VideoPanelEmptySettings unless it derives from
            // one of those two, gets the empty-settings view model.
            if (model is VideoPanelChannelSettings)
            {
                return ViewModelFactory.CreateViewModel<VideoPanelChannelSettingsViewModel>(model);
            }

            if (model is VideoPanelPinSettings)
            {
                return ViewModelFactory.CreateViewModel<VideoPanelPinSettingsViewModel>(model);
            }

            return ViewModelFactory.CreateViewModel<VideoPanelEmptySettingsViewModel>(model);
        }
        
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Offers copy or move only for a server channel that passes the helper check or for a
            // pin drag; for any other data Effects is left unchanged.
            var sourceItem = dropInfo.Data as IServerChannel;
            if (sourceItem != null && ServerChannelHelper.CanAddChannelInUserListNoAdam(sourceItem))
            {
                dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            }
            else if (dropInfo.Data is PinDragInfo)
            {
                dropInfo.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as IServerChannel;
            // The element under the pointer must carry a settings view model as its DataContext,
            // or the casts throw; that view model marks the entry to be replaced.
            var settingViewModel = (VideoPanelBaseSettingsViewModel) ((FrameworkElement) dropInfo.VisualTarget).DataContext;

            if (sourceItem != null && ServerChannelHelper.CanAddChannelInUserListNoAdam(sourceItem))
            {
                OnDropChannel(sourceItem, settingViewModel);
            }
            else
            {
                // Data that is neither an accepted channel nor a pin drag is ignored.
                if (dropInfo.Data is PinDragInfo pinDragInfo)
                {
                    var marker = pinDragInfo.Marker;
                    // The pin is resolved through PinsProvider from the marker carried in the drag
                    // data.
                    var pin = PinsProvider.FindAnyPin(marker);
                    OnDropPin(pin, settingViewModel);
                }
            }
        }

        private void OnDropChannel(IServerChannel channel, VideoPanelBaseSettingsViewModel settingViewModel)
        {
            // Repeats the check made in Drop, so this method keeps its own rule.
            if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                return;
            }

            var model = settingViewModel.Model;

            // The replacing entry keeps the slot's ScheduleID and VideoPanelID, so only the source
            // changes; its event type comes from VideoPanelInternalHelper based on the channel.
            var newSetting = new VideoPanelChannelSettings()
            {
                SourceMarker = channel.Marker,
                ScheduleID = model.ScheduleID,
                VideoPanelID = model.VideoPanelID
            };

            newSetting.EventType = VideoPanelInternalHelper.GetSuitableEventType(LinkService, channel);

            // After the swap the slot is shown through a different view model, so whether the old
            // one was selected is noted first and handed on to the view model whose Model is
            // newSetting.
            var wasSelected = SelectedSettingsViewModel == settingViewModel;
            ReplaceSettingsWithNew(model, newSetting);

            if (wasSelected)
            {
                SelectedSettingsViewModel =
                    ChannelsSettingsViewModels.FirstOrDefault(x => x.Model == newSetting);
            }
        }

        private void OnDropPin(ICameraPin pin, VideoPanelBaseSettingsViewModel settingViewModel)
        {
            var model = settingViewModel.Model;
            // The source marker is the pin's marker cropped to its camera; a pin with no marker
            // gives null here and in PinMarker.
            var sourceMarker = pin.Marker?.CropToCameraMarker();

            var newSetting = new VideoPanelPinSettings()
            {
                PinMarker = pin.Marker,
                ScheduleID = model.ScheduleID,
                SourceMarker = sourceMarker,
                VideoPanelID = model.VideoPanelID
            };

            // The event type carries over only when a pin entry is replaced by another pin; in
            // every other case the new settings keep their initial event type.
            if (model is VideoPanelPinSettings)
            {
                newSetting.EventType = model.EventType;
            }

            var wasSelected = SelectedSettingsViewModel == settingViewModel;
            ReplaceSettingsWithNew(model, newSetting);

            if (wasSelected)
            {
                SelectedSettingsViewModel =
                    ChannelsSettingsViewModels.FirstOrDefault(x => x.Model == newSetting);
            }
        }

        /// <summary>
        /// Swaps the entry in place so it keeps its position in the list; oldSettings must be in
        /// Profile.Channels, because IndexOf returns -1 otherwise.
        /// </summary>
        private void ReplaceSettingsWithNew(VideoPanelDeviceSettings oldSettings, VideoPanelDeviceSettings newSettings)
        {
            var settingsCollection = Profile.Channels;
            var index = settingsCollection.IndexOf(oldSettings);

            settingsCollection[index] = newSettings;
        }

        /// <summary>
        /// Detaches the collection-changed handler so later changes to the profile's channel list
        /// no longer move the selection in this view model.
        /// </summary>
        public void Dispose()
        {
            if (Profile.Channels != null)
            {
                Profile.Channels.CollectionChanged -= ChannelsOnCollectionChanged;
            }
        }
    }
}
