/*
 * Drives a face-recognition event feed panel: it mirrors the IEventFeed model's events and
 * settings through Catel model mappings, shows the events through a WPF collection view sorted
 * newest first, and turns commands into calls on the feed or into child view models. One bottom
 * panel slot holds at most one child view model (add person, edit recognition, find person, events
 * on map), and every command that fills it first destroys the current one through
 * CloseBottomViewModel. An expanded-event view model is created on demand, awaited until its
 * Completion finishes, then destroyed. Recent events are fetched from every active recognizer,
 * merged oldest first and added to the feed. Handlers added in the constructor and InitializeAsync
 * are removed again in CloseAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Extensions.Logging;
using TelreRex.Client;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.EventFeed.ViewModels
{
    /// <summary>
    /// <see cref="FaceRecognitionViewModel"/> View Model.
    /// </summary>
    public class FaceRecognitionViewModel : ViewModelBase
    {
        /// <summary>
        /// Number of recent events requested from each recognizer when GetRecentEventsCommand runs.
        /// </summary>
        const int RecentEventCount = 20;
        private readonly ILogger _logger;
        /// <summary>
        /// Its Token is passed to the recent-events fetch, and CloseAsync disposes it when the view
        /// model closes.
        /// </summary>
        private readonly Lifetime Lifetime = new();

        #region Properties

        #region FaceRecognition property

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private IEventFeed FaceRecognition
        {
            // Catel model property: the ViewModelToModel properties below read and write their
            // values on this feed object, and SupportIEditableObject = false keeps Catel from
            // calling BeginEdit or CancelEdit on it.
            get { return GetValue<IEventFeed>(FaceRecognitionProperty); }
            set { SetValue(FaceRecognitionProperty, value); }
        }

        /// <summary>
        /// FaceRecognition property data.
        /// </summary>
        public static readonly PropertyData FaceRecognitionProperty =
            ModelBase.RegisterProperty<FaceRecognitionViewModel, IEventFeed>(x => x.FaceRecognition);

        #endregion

        #region IsAutoAnimating property
        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel(nameof(FaceRecognition))]
        public bool IsAutoAnimating
        {
            // Kept in sync with the feed model's IsAutoAnimating property through the
            // ViewModelToModel mapping.
            get { return GetValue<bool>(IsAutoAnimatingProperty); }
            set { SetValue(IsAutoAnimatingProperty, value); }
        }

        /// <summary>
        /// IsAutoAnimating property data.
        /// </summary>
        public static readonly PropertyData IsAutoAnimatingProperty =
            RegisterProperty<FaceRecognitionViewModel, bool>(x => x.IsAutoAnimating);

        #endregion

        #region EventImageSizeWidth property
        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel(nameof(FaceRecognition), "EventImageSize")]
        public int EventImageSizeWidth
        {
            // Mapped to the model property named EventImageSize rather than to one with this name;
            // the registered default is 128.
            get { return GetValue<int>(EventImageSizeWidthProperty); }
            set { SetValue(EventImageSizeWidthProperty, value); }
        }

        /// <summary>
        /// EventImageSizeWidth property data.
        /// </summary>
        public static readonly PropertyData EventImageSizeWidthProperty =
            RegisterProperty<FaceRecognitionViewModel, int>(x => x.EventImageSizeWidth, 128);

        #endregion

        #region EventImageSizeHeight property

        /// <summary>
        /// Gets the property value.
        /// </summary>
        public int EventImageSizeHeight
        {
            // Set only from OnPropertyChanged, which derives it from EventImageSizeWidth; its
            // registered default is 128 + 40 = 168.
            get { return GetValue<int>(EventImageSizeHeightProperty); }
            private set { SetValue(EventImageSizeHeightProperty, value); }
        }

        /// <summary>
        /// EventImageSize property data.
        /// </summary>
        public static readonly PropertyData EventImageSizeHeightProperty =
            RegisterProperty<FaceRecognitionViewModel, int>(x => x.EventImageSizeHeight, 128 + 40);

        #endregion

        #region Events property

        /// <summary>
        /// Gets the property value.
        /// </summary>
        [ViewModelToModel(nameof(FaceRecognition))]
        public EventsCollection Events
        {
            // Has no setter here; its value arrives through the ViewModelToModel mapping from the
            // feed model's Events property.
            get { return GetValue<EventsCollection>(EventsProperty); }
        }

        /// <summary>
        /// Events property data.
        /// </summary>
        public static readonly PropertyData EventsProperty =
            RegisterProperty<FaceRecognitionViewModel, EventsCollection>(x => x.Events);

        #endregion

        #region ExpandedEvent property

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        public ExpandedEventViewModel? ExpandedEventViewModel
        {
            // Set only while ExpandEvent or ExpandEventVideo is awaiting the expanded view, and
            // reset to null in their finally blocks.
            get { return GetValue<ExpandedEventViewModel>(ExpandedEventViewModelProperty); }
            private set { SetValue(ExpandedEventViewModelProperty, value); }
        }

        /// <summary>
        /// ExpandedEvent property data.
        /// </summary>
        public static readonly PropertyData ExpandedEventViewModelProperty =
            RegisterProperty<FaceRecognitionViewModel, ExpandedEventViewModel?>(x => x.ExpandedEventViewModel);

        #endregion
        #region IsSetup property
        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel(nameof(FaceRecognition))]
        public bool IsSetup
        {
            // Read-only here; filled from the feed model's IsSetup by the mapping.
            get { return GetValue<bool>(IsSetupProperty); }
        }

        /// <summary>
        /// IsSetup property data.
        /// </summary>
        public static readonly PropertyData IsSetupProperty =
            RegisterProperty<FaceRecognitionViewModel, bool>(x => x.IsSetup);

        #endregion

        #region IsAnyAnalyticsConnected property
        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [ViewModelToModel(nameof(FaceRecognition))]
        public bool IsAnyAnalyticsConnected
        {
            // Read-only here; filled from the feed model's property of the same name by the
            // mapping.
            get { return GetValue<bool>(IsAnyAnalyticsConnectedProperty); }
        }

        /// <summary>
        /// IsAnyAnalyticsConnected property data.
        /// </summary>
        public static readonly PropertyData IsAnyAnalyticsConnectedProperty =
            RegisterProperty<FaceRecognitionViewModel, bool>(x => x.IsAnyAnalyticsConnected);

        #endregion

        #region BetaFeaturesEnabled property

        /// <summary>
        /// Gets the property value.
        /// </summary>
        [ViewModelToModel(nameof(AppOptions), nameof(IAppOptions.BetaFeaturesEnabled),
            Mode = ViewModelToModelMode.OneWay)]
        public bool BetaFeaturesEnabled
        {
            // OneWay mapping, so changes come from the AppOptions model into this property but
            // never flow back.
            get { return GetValue<bool>(BetaFeaturesEnabledProperty); }
        }

        /// <summary>
        /// BetaFeaturesEnabled property data.
        /// </summary>
        public static readonly PropertyData BetaFeaturesEnabledProperty =
            RegisterProperty<FaceRecognitionViewModel, bool>(x => x.BetaFeaturesEnabled);

        #endregion
        #region AppOptions property
        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [Model(SupportIEditableObject = false)]
        private IAppOptions AppOptions
        {
            // Second Catel model of this view model; it exists to feed BetaFeaturesEnabled.
            get { return GetValue<IAppOptions>(AppOptionsProperty); }
            set { SetValue(AppOptionsProperty, value); }
        }

        /// <summary>
        /// AppOptions property data.
        /// </summary>
        public static readonly PropertyData AppOptionsProperty =
            RegisterProperty<FaceRecognitionViewModel, IAppOptions>(x => x.AppOptions);

        #endregion

        #region BottomViewModel property

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        public ViewModelBase? BottomViewModel
        {
            // The single bottom panel slot; CloseBottomViewModel destroys whatever is in it before
            // a new child is assigned.
            get { return GetValue<ViewModelBase?>(BottomViewModelProperty); }
            private set { SetValue(BottomViewModelProperty, value); }
        }

        /// <summary>
        /// BottomViewModel property data.
        /// </summary>
        public static readonly PropertyData BottomViewModelProperty =
            RegisterProperty<FaceRecognitionViewModel, ViewModelBase?>(x => x.BottomViewModel);
        #endregion

        #region SelectedEvent property
        /// <summary>
        /// Gets the selected event.
        /// </summary>
        public FaceDetectedEventViewModel? SelectedEvent
        {
            // Changes to this value reach OnPropertyChanged, which makes the find, search and
            // remove commands query their CanExecute again.
            get { return GetValue<FaceDetectedEventViewModel>(SelectedEventProperty); }
            set { SetValue(SelectedEventProperty, value); }
        }

        /// <summary>
        /// SelectedEvent property data.
        /// </summary>
        public static readonly PropertyData SelectedEventProperty =
            RegisterProperty<FaceRecognitionViewModel, FaceDetectedEventViewModel?>(x => x.SelectedEvent);

        #endregion

        #region LastArrivedEvent
        /// <summary>
        /// Gets the last event.
        /// </summary>
        public FaceDetectedEventViewModel? LastArrivedEvent => Events?.FirstOrDefault() as FaceDetectedEventViewModel;

        #endregion

        #region IsFindingLast
        /// <summary>
        /// Gets the FindingLast state.
        /// </summary>
        public bool IsFindingLast
        {
            // True only while GetRecentEventsCoreAsync runs; its finally block always resets it.
            get { return GetValue<bool>(IsFindingLastProperty); }
            private set { SetValue(IsFindingLastProperty, value); }
        }

        /// <summary>
        /// IsFindingLast property data.
        /// </summary>
        public static readonly PropertyData IsFindingLastProperty =
            RegisterProperty<FaceRecognitionViewModel, bool>(x => x.IsFindingLast);
        #endregion

        /// <summary>
        /// Creates every child view model this class shows: add person, edit recognition, find
        /// person and expanded event.
        /// </summary>
        private IViewModelFactory ViewModelFactory { get; }

        private IDialogService DialogService { get; }

        private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }

        private IFaceRecognitionService FaceRecognitionService { get; }

        private IEventsOnMapFactory EventsOnMapFactory { get; }

        /// <summary>
        /// Backed by ObjectMapAvailableProperty, which is registered near the end of the class; the
        /// value is copied from EventsOnMapFactory.IsAvailable at initialization and whenever that
        /// availability changes.
        /// </summary>
        public bool IsEventsOnMapViewAccessible
        {
            get { return GetValue<bool>(ObjectMapAvailableProperty); }
            private set { SetValue(ObjectMapAvailableProperty, value); }
        }

        #endregion

        #region Commands
        public Command ClearCommand { get; }

        public Command<FaceDetectedEventViewModel> RemoveEventCommand { get; }

        public Command<FaceDetectedEventViewModel> ExpandEventVideoCommand { get; }

        public Command ExpandEventCommand { get; }

        public Command<FaceDetectedEventViewModel> FindObjectCommand { get; }

        public Command<FaceDetectedEventViewModel> SearchObjectCommand { get; }

        public Command<FaceDetectedEventViewModel> SaveEventCommand { get; }

        public Command<FaceDetectedEventViewModel> SaveGifEventCommand { get; }

        public Command<FaceDetectedEventViewModel> EditRecognitionCommand { get; }

        public Command GetRecentEventsCommand { get; }

        public Command FindAnyObjectCommand { get; }

        public Command ShowEventsOnMapCommand { get; }

        public Command AddNewPersonCommand { get; }

        #endregion

        #region Properties View
        /// <summary>
        /// Default WPF view over Events; the expanded-event navigation delegates move its current
        /// item.
        /// </summary>
        public System.Windows.Data.CollectionView AnalyticsEventsListView { get; }
        #endregion
        /// <summary>
        /// Initializes a new instance of <see cref="FaceRecognitionViewModel"/> class.
        /// </summary>
        public FaceRecognitionViewModel(IEventFeed faceRecognition, IViewModelFactory viewModelFactory,
            IDialogService dialogService, IFaceRecognitionService faceRecognitionService, IAppOptions appOptions,
            IAnalyticsEventsFactory analyticsEventsFactory, IEventsOnMapFactory eventsOnMapFactory,
            ILoggerFactory loggerFactory)
        {
            // Every dependency is null-checked here, so a null argument throws before any command
            // or view is built.
            FaceRecognition = faceRecognition ?? throw new ArgumentNullException(nameof(faceRecognition));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            FaceRecognitionService = faceRecognitionService ?? throw new ArgumentNullException(nameof(faceRecognitionService));
            AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
            AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
            EventsOnMapFactory = eventsOnMapFactory ?? throw new ArgumentNullException(nameof(eventsOnMapFactory));

            // GetDefaultView hands back the same view for the same collection to every caller, so
            // the sort added below also applies to other bindings that use this collection's
            // default view.
            AnalyticsEventsListView = (System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(
                Events);
            // Sorts by Timestamp with the newest first. Because of this, the view's order can
            // differ from the raw Events order that LastArrivedEvent reads.
            AnalyticsEventsListView.SortDescriptions.Add(
                new SortDescription(nameof(FaceDetectedEventViewModel.Timestamp), ListSortDirection.Descending));

            ClearCommand = new Command(ClearAllEvents);
            ExpandEventCommand = new Command(ExpandEvent);
            ExpandEventVideoCommand = new Command<FaceDetectedEventViewModel>(ExpandEventVideo);
            RemoveEventCommand = new Command<FaceDetectedEventViewModel>(RemoveEvent);
            // FindObject is enabled only for events that have PersonData, and SearchObject only
            // for events with a positive recognition match; see CanFindPerson and CanSearchPerson.
            FindObjectCommand = new Command<FaceDetectedEventViewModel>(FindPersonOnEvent, CanFindPerson);
            FindAnyObjectCommand = new Command(FindAnyPersonOnEvent);
            AddNewPersonCommand = new Command(AddNewPerson);
            SearchObjectCommand = new Command<FaceDetectedEventViewModel>(SearchPersonOnEvent, CanSearchPerson);
            // The canExecute delegate always returns true, and the ExportSnapshotCommandTag is
            // passed to the command; when that tag's CanExecuteChanged fires,
            // SnapshotCommandTagOnCanExecuteChanged re-raises it on both save commands.
            SaveEventCommand = new Command<FaceDetectedEventViewModel>(SaveEvent, (faceEv) => true, SecurityCommandsTags.ExportSnapshotCommandTag);
            SaveGifEventCommand = new Command<FaceDetectedEventViewModel>(SaveGifEvent, (faceEv) => true, SecurityCommandsTags.ExportSnapshotCommandTag);
            // Enabled only when the map view is accessible and the sorted view holds at least one
            // event; ClearAllEvents and AddEventsAsync raise CanExecuteChanged after the count
            // changes.
            ShowEventsOnMapCommand = new Command(ShowEventsOnMap, () => IsEventsOnMapViewAccessible && AnalyticsEventsListView.Count > 0);
            // Subscribed here rather than in InitializeAsync; CloseAsync removes it.
            SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged += SnapshotCommandTagOnCanExecuteChanged;
            EditRecognitionCommand = new Command<FaceDetectedEventViewModel>(EditRecognition);
            GetRecentEventsCommand = new Command(GetRecentEventsAsync);
            _logger = loggerFactory.CreateLogger("FaceRecognitionView");
        }

        internal void LogError(string message)
        {
            // Passes the message to the logger named FaceRecognitionView that the constructor
            // created.
            _logger.LogError(message);
        }

        private void AddNewPerson()
        {
            // Empties the bottom slot first so the previous child is destroyed before the new one
            // replaces it.
            CloseBottomViewModel();

            var parameter = new AddPersonParameter(FaceRecognition.Channels);
            var testPerson= ViewModelFactory.CreateViewModel<AddPersonViewModel>(parameter);
            // When the new view model comes back without a photo, it is destroyed at once and
            // never shown; the bottom slot stays empty because it was cleared above.
            if (testPerson.PersonInfo.Photo == null)
            {
                CatelViewModelHelper.Destroy(testPerson);
                return;
            }

            // Subscribing lets the child's own close request clear the slot through
            // CloseBottomViewModel.
            testPerson.CloseViewModel += BottomViewModel_CloseViewModel;
            BottomViewModel = testPerson;
        }

        #region Events
        private void EventsOnMapFactoryOnIsAvailableChanged(object? sender, EventArgs e)
        {
            // Copies the factory's current availability, which also changes
            // IsEventsOnMapViewAccessible for ShowEventsOnMapCommand's CanExecute.
            IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
        }

        private void SnapshotCommandTagOnCanExecuteChanged(object? sender, EventArgs e)
        {
            // Both save commands share the export snapshot tag, so each must re-evaluate when the
            // tag's state changes.
            SaveEventCommand.RaiseCanExecuteChanged();
            SaveGifEventCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// async void command handler: every exception from the fetch is caught here, because an
        /// exception escaping an async void method would reach the synchronization context instead
        /// of the caller.
        /// </summary>
        private async void GetRecentEventsAsync()
        {
            try
            {
                // Uses RecentEventCount (20) per recognizer and the Lifetime token, so disposing
                // the Lifetime in CloseAsync is tied to this request.
                await GetRecentEventsCoreAsync(RecentEventCount, Lifetime.Token).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void Events_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // LastArrivedEvent is computed with no backing property, so any add or remove in
            // Events must announce it explicitly for bindings to refresh.
            RaisePropertyChanged(nameof(LastArrivedEvent));
        }

        private void EditRecognition(FaceDetectedEventViewModel faceEv)
        {
            if (faceEv == null)
            {
                return;
            }
            CloseBottomViewModel();
            // The event itself is the creation argument for the edit recognition view model.
            var bottomViewModel = ViewModelFactory.CreateViewModel<EditRecognitionViewModel>(faceEv);
            bottomViewModel.CloseViewModel += BottomViewModel_CloseViewModel;
            BottomViewModel = bottomViewModel;
        }

        private void BottomViewModel_CloseViewModel(object? sender, EventArgs e)
        {
            // Raised by a child panel when it asks to close; this unsubscribes, destroys it and
            // empties the slot.
            CloseBottomViewModel();
        }

        private void SaveEvent(FaceDetectedEventViewModel faceEv)
        {
            if (faceEv == null)
            {
                return;
            }
            // Null events are ignored above; saving itself is delegated to the feed model.
            FaceRecognition.SaveEvent(faceEv);
        }

        private void SaveGifEvent(FaceDetectedEventViewModel faceEv)
        {
            if (faceEv == null)
            {
                return;
            }
            // Same as SaveEvent, but calls the feed model's GIF export.
            FaceRecognition.SaveGifEvent(faceEv);
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            // Base runs first so Catel's own handling, including the model mappings, happens
            // before the derived updates below.
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(SelectedEvent))
            {
                // These commands take the event as a parameter, so raising CanExecuteChanged makes
                // WPF call CanFindPerson and CanSearchPerson again with the current command
                // parameter.
                FindObjectCommand.RaiseCanExecuteChanged();
                SearchObjectCommand.RaiseCanExecuteChanged();
                RemoveEventCommand.RaiseCanExecuteChanged();
            }
            else if (e.PropertyName == nameof(EventImageSizeWidth))
            {
                // Height follows width with 60 extra pixels, so a width of 128 gives a height of
                // 188.
                EventImageSizeHeight = EventImageSizeWidth + 60;
            }
        }

        private void SearchPersonOnEvent(FaceDetectedEventViewModel faceEv)
        {
            if (faceEv == null)
            {
                return;
            }
            CloseBottomViewModel();

            // Same parameter shape as FindPersonOnEvent, but with the third flag false; the event
            // and the feed's channels are passed along.
            var parameter = new FindPersonParameter(faceEv, true, false, FaceRecognition.Channels);
            var testPerson = ViewModelFactory.CreateViewModel<FindPersonViewModel>(parameter);
            // The child reuses this view model's save commands, so saving from it goes through
            // SaveEvent and SaveGifEvent and follows the same export tag.
            testPerson.SaveEventCommand = SaveEventCommand;
            testPerson.SaveGifEventCommand = SaveGifEventCommand;
            testPerson.CloseViewModel += BottomViewModel_CloseViewModel;
            BottomViewModel = testPerson;
        }

        private bool CanFindPerson(FaceDetectedEventViewModel faceEv)
        {
            // False when no event is given or when the event has no PersonData.
            return faceEv?.PersonData != null;
        }

        private bool CanSearchPerson(FaceDetectedEventViewModel faceEv)
        {
            // The lifted comparison yields false when the event or its Recognition is null, and
            // also when Match is zero or less.
            return faceEv?.Recognition?.Match > 0;
        }

        private void FindPersonOnEvent(FaceDetectedEventViewModel faceEvent)
        {
            if (faceEvent == null)
            {
                return;
            }
            CloseBottomViewModel();

            // Both flags true and the event supplied; otherwise built like SearchPersonOnEvent.
            var parameter = new FindPersonParameter(faceEvent, true, true, FaceRecognition.Channels);
            var testPerson = ViewModelFactory.CreateViewModel<FindPersonViewModel>(parameter);
            testPerson.SaveEventCommand = SaveEventCommand;
            testPerson.SaveGifEventCommand = SaveGifEventCommand;
            testPerson.CloseViewModel += BottomViewModel_CloseViewModel;
            BottomViewModel = testPerson;
        }

        private void FindAnyPersonOnEvent()
        {
            CloseBottomViewModel();

            // No event is supplied and the first flag is false, so the find view opens without a
            // source event.
            var parameter = new FindPersonParameter(null, false, true, FaceRecognition.Channels);
            var testPerson = ViewModelFactory.CreateViewModel<FindPersonViewModel>(parameter);
            testPerson.SaveEventCommand = SaveEventCommand;
            testPerson.SaveGifEventCommand = SaveGifEventCommand;
            testPerson.CloseViewModel += BottomViewModel_CloseViewModel;
            BottomViewModel = testPerson;
        }

        private void ShowEventsOnMap()
        {
            CloseBottomViewModel();
            // The factory gets the unsorted Events collection and CloseBottomViewModel as its
            // close callback, so the dialog can empty the slot without subscribing to
            // CloseViewModel.
            var dialog = EventsOnMapFactory.CreateDialog(Events, CloseBottomViewModel);
            BottomViewModel = dialog;
        }

        private void RemoveEvent(FaceDetectedEventViewModel faceEv)
        {
            if (faceEv == null)
            {
                return;
            }
            // Removal is delegated to the feed model; the CollectionChanged handler then refreshes
            // LastArrivedEvent.
            FaceRecognition.RemoveEvent(faceEv);
        }

        public void CloseExpandedEvent()
        {
            // Does nothing when no expanded view is open.
            ExpandedEventViewModel?.CloseWait(false);
        }

        private async void ExpandEvent()
        {
            try
            {
                // Navigation is handed over as delegates over AnalyticsEventsListView, so the
                // expanded view walks events in the sorted, newest-first order. SelectedEvent may
                // be null here.
                var arg = new ExpandEventParameter(SelectedEvent, GetNextItemAsync, GetPrevItemAsync,
                    CanMoveNext, CanMovePrev, GetCollectionCount, MoveCurrentTo);
                // Assigning the property means a second expand replaces the reference held by an
                // earlier, still running call.
                ExpandedEventViewModel = ViewModelFactory.CreateViewModel<ExpandedEventViewModel>(arg);
                if (ExpandedEventViewModel != null)
                {
                    ((System.Collections.Specialized.INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged += ExpandedEventViewModel_ChangeStateNavigationButtons;

                    // Awaits until the expanded view completes; ConfigureAwait(true) brings the
                    // finally block back to the starting context, where the view-bound objects are
                    // changed.
                    await ExpandedEventViewModel.Completion.ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, because an async void handler has no caller to report
                // to.
                Trace.WriteLine(ex);
            }
            finally
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)AnalyticsEventsListView).CollectionChanged -= ExpandedEventViewModel_ChangeStateNavigationButtons;
                // The collection handler is removed first, and the view model is then destroyed
                // and cleared whether completion succeeded or failed.
                if (ExpandedEventViewModel != null)
                {
                    CatelViewModelHelper.Destroy(ExpandedEventViewModel);
                }
                ExpandedEventViewModel = null;
            }
        }

        private void ExpandedEventViewModel_ChangeStateNavigationButtons(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ExpandedEventViewModel != null)
            {
                // Any add or remove in the sorted view can change whether next or previous moves
                // are possible, so the expanded view is asked to refresh its buttons.
                ExpandedEventViewModel.ChangeStateNavigationButtons();
            }
        }

        private async void ExpandEventVideo(FaceDetectedEventViewModel faceEv)
        {
            if (faceEv == null)
            {
                return;
            }
            try
            {
                // Unlike ExpandEvent, no navigation delegates are passed, so the expanded view
                // gets only this single event.
                ExpandedEventViewModel = ViewModelFactory.CreateViewModel<ExpandedEventViewModel>(faceEv);
                if (ExpandedEventViewModel != null)
                {
                    // Switches straight to the video preview mode before waiting for the view to
                    // finish.
                    ExpandedEventViewModel.SetEventViewStateCommand.Execute(EventPreviewMode.VideoView);
                    await ExpandedEventViewModel.Completion.ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            finally
            {
                // Cleanup matches ExpandEvent except that no collection handler was added here.
                if (ExpandedEventViewModel != null)
                {
                    CatelViewModelHelper.Destroy(ExpandedEventViewModel);
                }
                ExpandedEventViewModel = null;
            }
        }

        private async void ClearAllEvents()
        {
            // The feed is cleared only after a positive answer; ConfigureAwait(true) keeps the
            // rest of the method on the starting context.
            if (await ShowConfirmClearDialogAsync().ConfigureAwait(true))
            {
                FaceRecognition.Clear();
            }
            // Raised whatever the answer, so the map command re-checks the event count.
            ShowEventsOnMapCommand.RaiseCanExecuteChanged();
        }

        private Task<bool> ShowConfirmClearDialogAsync()
        {
            // Title and body texts come from the current language resources.
            return DialogService.ShowConfirmDialogAsync(this,
                Global.Language.ClearEventsDilaogTitleText,
                Global.Language.ClearEventsDilaogBodyText);
        }
        #endregion

        #region Methods
        protected override Task CloseAsync()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)Events).CollectionChanged -= Events_CollectionChanged;
            // Undoes the subscription made in the constructor.
            SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged -= SnapshotCommandTagOnCanExecuteChanged;
            EventsOnMapFactory.IsAvailableChanged -= EventsOnMapFactoryOnIsAvailableChanged;
            // An expanded view that is still open is destroyed here; the finally block in
            // ExpandEvent or ExpandEventVideo may still run later and finds the property already
            // null.
            if (ExpandedEventViewModel != null)
            {
                CatelViewModelHelper.Destroy(ExpandedEventViewModel);
                ExpandedEventViewModel = null;
            }
            CloseBottomViewModel();
            // Disposed after the children are torn down; it owns the token used by the
            // recent-events request.
            Lifetime?.Dispose();
            return base.CloseAsync();
        }

        /// <summary>
        /// Close the bottom tool panel view model
        /// </summary>
        private void CloseBottomViewModel()
        {
            // Only HeaderedDialogViewModel children expose CloseViewModel here; children of other
            // types, such as the map dialog, are destroyed without unsubscribing.
            if (BottomViewModel is HeaderedDialogViewModel bottomVm)
                bottomVm.CloseViewModel -= BottomViewModel_CloseViewModel;

            // The local copy keeps the reference while the property is set to null after
            // destruction.
            var vm = BottomViewModel;
            if (vm != null)
            {
                CatelViewModelHelper.Destroy(vm);
                BottomViewModel = null;
            }
        }

        /// <summary>
        /// Method to initialize the view model asynchronously.
        /// </summary>
        /// <returns>Task representing the asynchronous operation.</returns>
        protected override Task InitializeAsync()
        {
            // Reads the current availability before subscribing, so the flag is right even if the
            // factory never raises IsAvailableChanged.
            IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;

            ((System.Collections.Specialized.INotifyCollectionChanged)Events).CollectionChanged += Events_CollectionChanged;
            EventsOnMapFactory.IsAvailableChanged += EventsOnMapFactoryOnIsAvailableChanged;
            return base.InitializeAsync();
        }

        private async Task GetRecentEventsCoreAsync(int count, System.Threading.CancellationToken cancellationToken)
        {
            // Set before the first await so the busy state is visible while every server is
            // queried.
            IsFindingLast = true;
            try
            {
                var responses =
                    await GetEventsFromAllServersAsync(count, cancellationToken).ConfigureAwait(true);
                await AddEventsAsync(responses, cancellationToken).ConfigureAwait(true);

                // Cleared after the new events are added, so no previously selected event stays
                // selected.
                SelectedEvent = null;
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                IsFindingLast = false;
            }
        }

        private async Task<List<ObjectAppearanceResponse>> GetEventsFromAllServersAsync(int count, System.Threading.CancellationToken cancellationToken)
        {
            var responses = new List<ObjectAppearanceResponse>();
            // Each task from the recognizers is awaited in the order InCompletionOrder yields it.
            // A failing task or a null response is skipped, so one failing server does not drop
            // the answers from the others. With no active recognizers the result is an empty list.
            foreach (var task in RequestRecentEventsAsync(count, cancellationToken).InCompletionOrder())
            {
                try
                {
                    var response = await task.ConfigureAwait(false);
                    if (response != null)
                    {
                        responses.Add(response);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return responses;
        }

        private async Task AddEventsAsync(IEnumerable<ObjectAppearanceResponse?> traces, System.Threading.CancellationToken cancellationToken)
        {
            // Flattens the appearances of all non-null responses and orders them by StartTime
            // ascending. For example, answers with times 10:05 and 10:01 from two servers are
            // added as 10:01 first. The query is deferred and runs only when the loop below
            // enumerates it.
            var appearances = traces
                .Where(trace => trace != null)
                .SelectMany(trace => trace!.Appearances, (trace, appearance) => (trace, appearance))
                .OrderBy(a => a.appearance.StartTime)
                .Select(a => a.appearance);

            foreach (var appearance in appearances)
            {
                // Checked before each appearance; a cancellation throws here and skips the
                // CanExecuteChanged call at the end.
                cancellationToken.ThrowIfCancellationRequested();

                // Each appearance becomes a face event with the ArchiveRestrict context and a
                // photo; a null result is skipped rather than added.
                var face = await AnalyticsEventsFactory.CreateFaceEventAsync(appearance, 
                    EventContext.ArchiveRestrict, cancellationToken, withPhoto: true).ConfigureAwait(true);
                if (face != null)
                {
                    FaceRecognition.AddEvent(face);
                }
            }

            // The event count may have changed from zero, so the map command re-checks CanExecute.
            ShowEventsOnMapCommand.RaiseCanExecuteChanged();
        }

        private IEnumerable<Task<ObjectAppearanceResponse?>> RequestRecentEventsAsync(int count, System.Threading.CancellationToken cancellationToken)
        {
            // One request is shared by every recognizer: the count per recognizer and one marker
            // per channel of the feed, taken once by ToList.
            var request = new LastFaceRecognitionRequest
            {
                Count = count,
                Markers= FaceRecognition.Channels.Select(x=> x.Channel.GetMarker()).ToList()
            };
            
            // Select is deferred, so GetLastRecognitionAsync is called on each recognizer only
            // when the caller enumerates this sequence, in GetEventsFromAllServersAsync.
            return FaceRecognitionService.GetActiveRecognizers()
                .Select(x => x.GetLastRecognitionAsync(request, cancellationToken));
        }

        private Task<AnalyticsEventViewModel?> GetNextItemAsync()
        {
            // Moving past the last item leaves CurrentItem null in a WPF CollectionView, so this
            // returns null at the end of the list.
            AnalyticsEventsListView.MoveCurrentToNext();
            return Task.FromResult(AnalyticsEventsListView.CurrentItem as AnalyticsEventViewModel);
        }

        private Task<AnalyticsEventViewModel?> GetPrevItemAsync()
        {
            // Moving before the first item leaves CurrentItem null, so this returns null at the
            // start.
            AnalyticsEventsListView.MoveCurrentToPrevious();
            return Task.FromResult(AnalyticsEventsListView.CurrentItem as AnalyticsEventViewModel);
        }

        private bool CanMoveNext()
        {
            // With 5 events, positions 0 to 3 allow a next move and position 4 does not; an empty
            // view (Count 0, position -1) gives false.
            return AnalyticsEventsListView.CurrentPosition < AnalyticsEventsListView.Count - 1;
        }

        private bool CanMovePrev()
        {
            // False on the first item and when no item is current (position -1).
            return AnalyticsEventsListView.CurrentPosition > 0;
        }

        private int GetCollectionCount()
        {
            return AnalyticsEventsListView.Count;
        }

        private void MoveCurrentTo(object obj)
        {
            // Lets the expanded view make a specific event current, so later next or previous
            // moves start from it.
            AnalyticsEventsListView.MoveCurrentTo(obj);
        }
        #endregion

        #region Object map
        /// <summary>
        /// Registered last among the static fields; it backs IsEventsOnMapViewAccessible even
        /// though the name differs from the property's name.
        /// </summary>
        public static readonly PropertyData ObjectMapAvailableProperty = RegisterProperty<FaceRecognitionViewModel, bool>(x => x.IsEventsOnMapViewAccessible);
        #endregion
    }
}
