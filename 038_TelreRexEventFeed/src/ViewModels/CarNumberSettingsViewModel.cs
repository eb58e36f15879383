/*
 * Settings view model for a license-plate event feed: it maps a widget model and an IEventFeed
 * model through Catel attributes, and lets the user add or remove feed channels through a channel
 * tree, commands and drag-and-drop. InitializeAsync creates the tree view model, replaces its
 * connect and disconnect commands with this class's add and remove commands, and copies the
 * widget's flags into local properties. While open, channel changes go straight to the feed, and a
 * SelectionSyncManager keeps the tree selection and SelectedChannel in step. CloseAsync writes the
 * flags back, brings the feed's event types in line with the widget's, and tears down the tree
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Extensions.Logging;
using TelreRex.Client.Controls;
using TelreRex.Client.Localization;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore;
using TelreRex.Common;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels
{
    public class CarNumberSettingsViewModel : ViewModelBase, IDropTarget, IDragSource
    {
        /// <summary>
        /// The two analytics module types used by AddAllAnalyzableChannels, each handed to the feed
        /// in its own call.
        /// </summary>
        private static readonly List<AnalyticsModule> AvailableModules = [
            AnalyticsModules.LicensePlateRecognition,
            AnalyticsModules.NeuroLicensePlateRecognition
        ];

        /// <summary>
        /// Links two selections: the tree's SelectedItem, fed in by
        /// ChannelsViewModel_PropertyChanged, and SelectedChannel, fed in by OnPropertyChanged; it
        /// is given SynchronizeTreeSelection and SynchronizeVideoPanelSelection as its callbacks.
        /// </summary>
        private readonly SelectionSyncManager _selectionSyncManager;

        /// <summary>
        /// Catel property registrations whose values live in the view model's property bag;
        /// CanAddAnalytics and IsParkingAvailable start as true until a mapped or assigned value
        /// replaces them.
        /// </summary>
        public static readonly PropertyData CarNumberRecognitionProperty = RegisterProperty<CarNumberSettingsViewModel, IEventFeed>(x => x.CarNumberRecognition);
        public static readonly PropertyData ChannelsViewModelProperty = RegisterProperty<CarNumberSettingsViewModel, ChannelsViewModel>(x => x.ChannelsViewModel);
        public static readonly PropertyData ChannelsProperty = RegisterProperty<CarNumberSettingsViewModel, ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(x => x.Channels);
        public static readonly PropertyData SelectedChannelProperty = RegisterProperty<CarNumberSettingsViewModel, TrackedAnalyticsChannel>(x => x.SelectedChannel);
        public static readonly PropertyData MaxEventCountProperty = RegisterProperty<CarNumberSettingsViewModel, int>(x => x.MaxEventCount);
        public static readonly PropertyData IsSetupProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(x => x.IsSetup);
        public static readonly PropertyData WidgetProperty = RegisterProperty<CarNumberSettingsViewModel, CarNumberWidget>(e => e.Widget);
        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<CarNumberSettingsViewModel, double>(e => e.DeviceListWidth);
        public static readonly PropertyData CanAddAnalyticsProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.CanAddAnalytics, true);
        public static readonly PropertyData IsParkingAvailableProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.IsParkingAvailable, true);
        public static readonly PropertyData IsParkingEnabledProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.IsParkingEnabled);
        public static readonly PropertyData IsRepeatedPassageEnabledProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.IsRepeatedPassageEnabled);
        public static readonly PropertyData IsRulesEnabledProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.IsRulesEnabled);
        public static readonly PropertyData OnlyAlarmCarProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.OnlyAlarmCar);
        public static readonly PropertyData ShowNotRecognizedProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.ShowNotRecognized);
        public static readonly PropertyData ShowNotFoundProperty = RegisterProperty<CarNumberSettingsViewModel, bool>(e => e.ShowNotFound);


        /// <summary>
        /// Предоставляет функционал по распознаванию автомобильных номеров
        /// </summary>
        [Model(SupportIEditableObject = false)]
        public CarNumberWidget Widget
        {
            get => GetValue<CarNumberWidget>(WidgetProperty);
            set => SetValue(WidgetProperty, value);
        }

        /// <summary>
        /// Catel maps this to the widget's DeviceListWidth, so the list width is kept on the widget
        /// model rather than only in this view model.
        /// </summary>
        [ViewModelToModel(nameof(Widget), nameof(CarNumberWidget.DeviceListWidth))]
        public double DeviceListWidth
        {
            get => GetValue<double>(DeviceListWidthProperty);
            set => SetValue(DeviceListWidthProperty, value);
        }


        /// <summary>
        /// Предоставляет функционал по распознаванию автомобильных номеров
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private IEventFeed CarNumberRecognition
        {
            get => GetValue<IEventFeed>(CarNumberRecognitionProperty);
            set => SetValue(CarNumberRecognitionProperty, value);
        }
        
        /// <summary>
        /// Created in InitializeAsync only when null and set to null in CloseAsync; the private
        /// setter keeps that lifecycle inside this class.
        /// </summary>
        public ChannelsViewModel ChannelsViewModel
        {
            get => GetValue<ChannelsViewModel>(ChannelsViewModelProperty);
            private set => SetValue(ChannelsViewModelProperty, value);
        }
        
        /// <summary>
        /// Every assignment, whether from AddChannel, from tree sync or from the view, is passed on
        /// to the selection manager by OnPropertyChanged.
        /// </summary>
        public TrackedAnalyticsChannel SelectedChannel
        {
            get => GetValue<TrackedAnalyticsChannel>(SelectedChannelProperty);
            set => SetValue(SelectedChannelProperty, value);
        }
        
        /// <summary>
        /// Максимальное количество событий
        /// </summary>
        [ViewModelToModel(nameof(CarNumberRecognition), nameof(IEventFeed.MaxEventCount))]
        public int MaxEventCount
        {
            // Mapped to the feed's MaxEventCount; no clamping happens here, and the limits are
            // exposed separately as MinBoundEventCount and MaxBoundEventCount.
            get => GetValue<int>(MaxEventCountProperty);
            set => SetValue(MaxEventCountProperty, value);
        }

        /// <summary>
        /// Not mapped to any model and never set in this class, so it keeps its registered default
        /// of true unless set from outside.
        /// </summary>
        public bool IsParkingAvailable
        {
            get => GetValue<bool>(IsParkingAvailableProperty);
            set => SetValue(IsParkingAvailableProperty, value);
        }

        /// <summary>
        /// This and the five flags below are local copies: InitializeAsync loads them from Widget
        /// and CloseAsync writes them back, so edits reach the widget only when the view model
        /// closes.
        /// </summary>
        public bool IsParkingEnabled
        {
            get => GetValue<bool>(IsParkingEnabledProperty);
            set => SetValue(IsParkingEnabledProperty, value);
        }

        public bool IsRepeatedPassageEnabled
        {
            get => GetValue<bool>(IsRepeatedPassageEnabledProperty);
            set => SetValue(IsRepeatedPassageEnabledProperty, value);
        }

        public bool IsRulesEnabled
        {
            get => GetValue<bool>(IsRulesEnabledProperty);
            set => SetValue(IsRulesEnabledProperty, value);
        }

        public bool OnlyAlarmCar
        {
            get => GetValue<bool>(OnlyAlarmCarProperty);
            set => SetValue(OnlyAlarmCarProperty, value);
        }

        public bool ShowNotRecognized
        {
            get => GetValue<bool>(ShowNotRecognizedProperty);
            set => SetValue(ShowNotRecognizedProperty, value);
        }

        public bool ShowNotFound
        {
            get => GetValue<bool>(ShowNotFoundProperty);
            set => SetValue(ShowNotFoundProperty, value);
        }
        

        /// <summary>
        /// Возможно ли добавить камера для обработки
        /// </summary>
        [ViewModelToModel(nameof(CarNumberRecognition), nameof(IEventFeed.CanAddAnalytics))]
        public bool CanAddAnalytics => GetValue<bool>(CanAddAnalyticsProperty);

        /// <summary>
        /// Готов ли модуль к использованию
        /// </summary>
        [ViewModelToModel(nameof(CarNumberRecognition), nameof(IEventFeed.IsSetup))]
        public bool IsSetup => GetValue<bool>(IsSetupProperty);

        /// <summary>
        /// Предоставляет доступ к добавленным каналам по распознаванию автомобильных номеров
        /// </summary>
        [ViewModelToModel(nameof(CarNumberRecognition), nameof(IEventFeed.Channels))]
        public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels => GetValue<ReadOnlyObservableCollection<TrackedAnalyticsChannel>>(ChannelsProperty);

        /// <summary>
        /// Used once, in InitializeAsync, to create the channel tree view model.
        /// </summary>
        private IViewModelFactory ViewModelFactory { get; }

        /// <summary>
        /// Команда по удалению канала
        /// </summary>
        public Command<TrackedAnalyticsChannel> RemoveChannelCommand { get; }

        /// <summary>
        /// Both tree commands carry localized captions and are installed on ChannelsViewModel as
        /// its connect and disconnect commands, so tree actions act on the feed.
        /// </summary>
        public Command<IServerChannel> AddChannelCommand { get; }
        public Command<IServerChannel> RemoveServerChannelCommand { get; }

        public Command AddAllAnalyzableChannelCommand { get; }
        public Command RemoveAllChannelsCommand { get; }

        /// <summary>
        /// Limits for MaxEventCount, fixed in the constructor.
        /// </summary>
        public int MinBoundEventCount { get; }
        public int MaxBoundEventCount { get; }
        
        public CarNumberSettingsViewModel(IEventFeed faceRecognition, IViewModelFactory viewModelFactory)
        {
            // Null arguments throw at once, so later members use the feed and the factory without
            // null checks.
            CarNumberRecognition = faceRecognition ?? throw new ArgumentNullException(nameof(faceRecognition));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

            // The manager exists before InitializeAsync runs, so selection changes from either
            // side always have somewhere to go.
            _selectionSyncManager = new SelectionSyncManager(
                SynchronizeTreeSelection, SynchronizeVideoPanelSelection);

            AddChannelCommand = new Command<IServerChannel>(AddChannel, CanAddChannelForTree, Language.AddToEventFeed);
            RemoveChannelCommand = new Command<TrackedAnalyticsChannel>(RemoveChannel);
            RemoveAllChannelsCommand = new Command(RemoveAllChannels, CanRemoveAllChannels);
            RemoveServerChannelCommand = new Command<IServerChannel>(RemoveServerChannel, CanRemoveChannelForTree, Language.DeleteFromEventFeed);

            AddAllAnalyzableChannelCommand = new Command(AddAllAnalyzableChannels);

            MinBoundEventCount = 10;
            // Upper limit is 300 in a 64-bit process and 100 in a 32-bit one; the lower limit is
            // 10 either way.
            MaxBoundEventCount = Environment.Is64BitProcess ? 300 : 100;
        }

        /// <summary>
        /// Clearing the list is allowed only while the feed reports IsSetup; it does not check
        /// whether any channels are tracked.
        /// </summary>
        private bool CanRemoveAllChannels()
        {
            return CarNumberRecognition.IsSetup;
        }

        private void RemoveAllChannels()
        {
            CarNumberRecognition.RemoveAllChannels();
        }

        /// <summary>
        /// Each module type goes to the feed in its own single-element call, so with the two listed
        /// modules the feed receives two calls.
        /// </summary>
        private void AddAllAnalyzableChannels()
        {
            foreach (var analyticsModule in AvailableModules)
            {
                CarNumberRecognition.AddAnalyticsChannelsByType([analyticsModule]);
            }
        }

        /// <summary>
        /// Selection-manager callback that selects the matching tree node by Marker; a null channel
        /// passes a null marker to SelectChannel.
        /// </summary>
        private void SynchronizeTreeSelection(IMarked? channel)
        {
            ChannelsViewModel.SelectChannel(channel?.Marker);

            ChannelsViewModel.ChannelDisconnectCommand.CanExecute(channel);
            ChannelsViewModel.ChannelConnectCommand.CanExecute(channel);
        }

        /// <summary>
        /// Turns a tree selection into the feed's tracked channel with the same Marker; a tree item
        /// that is not a channel, or a channel the feed does not track, clears SelectedChannel to
        /// null.
        /// </summary>
        private void SynchronizeVideoPanelSelection(TreeObjectViewModel? treeObjectViewModel)
        {
            TrackedAnalyticsChannel? newSelectedChannel = null;

            if (treeObjectViewModel is TreeChannelViewModel channelViewModel)
            {
                newSelectedChannel = FindChannel(channelViewModel.Channel.Marker);
            }

            SelectedChannel = newSelectedChannel;
        }

        /// <summary>
        /// After the add, the entry is looked up by Marker and selected, which then reaches the
        /// tree through OnPropertyChanged; if no entry with that Marker is found, SelectedChannel
        /// becomes null.
        /// </summary>
        private void AddChannel(IServerChannel channel)
        {
            CarNumberRecognition.AddChannel(channel);
            SelectedChannel = FindChannel(channel.Marker);
        }
        
        /// <summary>
        /// Linear search over the mapped Channels comparing Marker; returns the first match or
        /// null.
        /// </summary>
        private TrackedAnalyticsChannel? FindChannel(Marker marker)
        {
            return Channels.FirstOrDefault(c => c.Marker == marker);
        }

        /// <summary>
        /// Enable rule for the tree's connect command: the channel must be non-null, pass
        /// ServerChannelHelper.CanAddChannelInUserListNoAdam, and have a Marker not yet in
        /// Channels. Example: a channel the helper allows but whose Marker is already tracked gives
        /// false.
        /// </summary>
        private bool CanAddChannelForTree(IServerChannel? channel)
        {
            if (channel == null)
            {
                return false;
            }

            if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                return false;
            }

            return Channels.All(c =>
                c.Marker != channel.Marker);
        }

        private void RemoveServerChannel(IServerChannel channel)
        {
            CarNumberRecognition.RemoveChannel(channel.Marker);
        }

        /// <summary>
        /// Counterpart of CanAddChannelForTree: true only for a channel whose Marker the feed
        /// already tracks; it reads the feed's Channels directly rather than the mapped property.
        /// </summary>
        private bool CanRemoveChannelForTree(IServerChannel? channel)
        {
            if (channel == null)
            {
                return false;
            }

            return CarNumberRecognition.Channels.Any(c =>
                c.Marker == channel.Marker);
        }

        /// <summary>
        /// The tree view model is built only if none exists, so a repeat initialization without a
        /// close reuses it.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            if (ChannelsViewModel == null)
            {
                ChannelsViewModel = ViewModelFactory.CreateViewModel<ChannelsViewModel>();
                ChannelsViewModel.ChannelConnectCommand = AddChannelCommand;
                ChannelsViewModel.ChannelDisconnectCommand = RemoveServerChannelCommand;

                // This handler is removed in CloseAsync before the tree view model is destroyed.
                ChannelsViewModel.PropertyChanged += ChannelsViewModel_PropertyChanged;
            }

            // Snapshot of the widget's flags into the local properties that the view edits;
            // CloseAsync copies them back.
            IsParkingEnabled = Widget.IsParkingEnabled;
            IsRepeatedPassageEnabled = Widget.IsRepeatedPassageEnabled;
            IsRulesEnabled = Widget.IsRulesEnabled;
            OnlyAlarmCar = Widget.OnlyAlarmCar;
            ShowNotRecognized = Widget.ShowNotRecognized;
            ShowNotFound = Widget.ShowNotFound;

            await base.InitializeAsync();
        }

        /// <summary>
        /// Only SelectedItem changes are passed on, becoming the manager's ChannelSelectedItem; the
        /// null check covers ChannelsViewModel having been cleared.
        /// </summary>
        private void ChannelsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelsViewModel.SelectedItem))
            {
                if (ChannelsViewModel != null)
                {
                    _selectionSyncManager.ChannelSelectedItem = ChannelsViewModel.SelectedItem;
                }
            }
        }

        /// <summary>
        /// base runs first so Catel's own handling is finished before the selection manager is told
        /// about a new SelectedChannel.
        /// </summary>
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(SelectedChannel))
            {
                _selectionSyncManager.PanelSelectedItem = SelectedChannel;
            }
        }

        /// <summary>
        /// Returns quietly on a null parameter; otherwise removes the channel from the feed by its
        /// Marker.
        /// </summary>
        private void RemoveChannel(TrackedAnalyticsChannel channel)
        {
            if (channel == null)
            {
                return;
            }

            CarNumberRecognition.RemoveChannel(channel.Marker);
        }

        #region IDnD

        /// <summary>
        /// Offers a copy for a server channel that passes the helper check, or for any folder,
        /// whose items are checked later in Drop; other data leaves Effects as they were.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                dropInfo.Effects = DragDropEffects.Copy;
                return;
            }
            else if (dropInfo.Data is FolderStateInfo)
            {
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Uses the same checks as DragOver; a dropped folder is walked recursively rather than
        /// added as a unit.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
            {
                TryAddChannel(channel);
                return;
            }
            else if (dropInfo.Data is FolderStateInfo folder)
            {
                TryAddFolderToVideoPanel(folder);
            }
        }

        /// <summary>
        /// Unlike AddChannel, this neither changes the selection nor checks whether the channel is
        /// already tracked; that is left to the feed.
        /// </summary>
        private void TryAddChannel(IServerChannel channel)
        {
            CarNumberRecognition.AddChannel(channel);
        }

        /// <summary>
        /// Depth-first walk: channels that pass the helper check are added, nested folders are
        /// recursed into, anything else is skipped. Example: a folder with two eligible cameras and
        /// a subfolder holding one more gives three AddChannel calls.
        /// </summary>
        private void TryAddFolderToVideoPanel(FolderStateInfo folder)
        {
            foreach (var item in folder.Items)
            {
                if (item is IServerChannel channel && ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
                {
                    TryAddChannel(channel);
                }
                else if (item is FolderStateInfo subFolder)
                {
                    TryAddFolderToVideoPanel(subFolder);
                }
            }
        }

        #endregion

        /// <summary>
        /// Order matters: flags are written first, then event types are reconciled, then the tree
        /// view model is torn down, and base.CloseAsync runs last.
        /// </summary>
        protected override async Task CloseAsync()
        {
            Widget.IsParkingEnabled = IsParkingEnabled;
            Widget.IsRepeatedPassageEnabled = IsRepeatedPassageEnabled;
            Widget.IsRulesEnabled = IsRulesEnabled;
            // With rules disabled, OnlyAlarmCar is forced to false before being written, so the
            // widget never stores OnlyAlarmCar true alongside IsRulesEnabled false.
            if (!IsRulesEnabled)
            {
                OnlyAlarmCar = false;
            }

            Widget.OnlyAlarmCar = OnlyAlarmCar;
            Widget.ShowNotRecognized = ShowNotRecognized;
            Widget.ShowNotFound = ShowNotFound;


            // Both differences are turned into lists before the loops, so neither loop enumerates
            // the feed's EventTypes while changing it. Example: feed {A, B} and widget {B, C}
            // remove A, then add C.
            var removedEventTypes = CarNumberRecognition.EventTypes.Except(Widget.EventTypes).ToList();
            var addedEventTypes = Widget.EventTypes.Except(CarNumberRecognition.EventTypes).ToList();

            foreach (var eventType in removedEventTypes)
            {
                CarNumberRecognition.RemoveEventType(eventType);
            }

            foreach (var eventType in addedEventTypes)
            {
                CarNumberRecognition.AddEventType(eventType);
            }


            // Unsubscribe before Destroy, then clear the property so the next InitializeAsync
            // builds a fresh tree view model.
            if (ChannelsViewModel != null)
            {
                ChannelsViewModel.PropertyChanged -= ChannelsViewModel_PropertyChanged;
                ChannelsViewModel.Destroy();
                ChannelsViewModel = null!;
            }

            await base.CloseAsync();
        }

        /// <summary>
        /// Only tracked channels start a drag, and the payload is the channel's Marker, not the
        /// channel object; Dropped relies on that.
        /// </summary>
        void IDragSource.StartDrag(IDragInfo dragInfo)
        {
            if (dragInfo.SourceItem is not TrackedAnalyticsChannel analyticsChannel)
            {
                return;
            }

            dragInfo.Effects = DragDropEffects.Move;
            dragInfo.Data = analyticsChannel.Marker;
        }

        bool IDragSource.CanStartDrag(IDragInfo dragInfo)
        {
            return dragInfo.SourceItem is TrackedAnalyticsChannel;
        }

        /// <summary>
        /// Called on this drag source once a drop completes; a Marker payload removes that channel
        /// from the feed, so dragging a channel out of the list removes it.
        /// </summary>
        void IDragSource.Dropped(IDropInfo dropInfo)
        {
            if (dropInfo.Data is Marker marker)
            {
                CarNumberRecognition.RemoveChannel(marker);
            }
        }

        void IDragSource.DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        void IDragSource.DragCancelled()
        {
        }

        /// <summary>
        /// Returning true tells the drag-and-drop library the exception has been handled.
        /// </summary>
        bool IDragSource.TryCatchOccurredException(Exception exception)
        {
            return true;
        }
    }
}
