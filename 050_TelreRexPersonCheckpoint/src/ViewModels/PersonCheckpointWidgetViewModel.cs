/*
 * Hosts the person-checkpoint widget and switches its content between the live session feed and
 * the settings editor as edit mode changes. On construction and on every settings update, it syncs
 * the feed's channels with the markers of the configured conditions. InitializeAsync prepares the
 * feed before the feed view model is created over it. CloseAsync detaches the settings handler,
 * destroys the feed view model and disposes the feed. CurrentViewModel is the bindable property
 * through which the view shows the active child.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.PersonCheckpoint.Core;
using TelreRex.UICommon;

namespace TelreRex.PersonCheckpoint.ViewModels
{
    public class PersonCheckpointWidgetViewModel : WidgetViewModelBase<PersonCheckpointWidget>
    {
        private IViewModel _editViewModel;
        private IViewModel _eventsViewModel;
        
        /// <summary>
        /// Markers as of the last sync; InitChannels diffs the current settings against this list
        /// and then replaces it.
        /// </summary>
        private List<Marker> _markers = new List<Marker>();
        /// <summary>
        /// Serializes InitChannels calls from the constructor and from settings updates, so the
        /// diff and the replacement of _markers cannot interleave.
        /// </summary>
        private readonly object _lock = new();

        public PersonCheckpointWidgetViewModel(PersonCheckpointWidget widget,
            [NotNull] IChannelsProvider channelsProvider,
            IViewModelFactory viewModelFactory,
            [NotNull] IPersonCheckpointSettingsProvider personCheckpointSettingsProvider,
            IEventFeed personCheckpointEventFeed)
            : base(widget)
        {
            ChannelsProvider = channelsProvider ?? throw new System.ArgumentNullException(nameof(channelsProvider));
            PersonCheckpointEventFeed = personCheckpointEventFeed;
            ViewModelFactory = viewModelFactory ?? throw new System.ArgumentNullException(nameof(viewModelFactory));
            PersonCheckpointSettingsProvider = personCheckpointSettingsProvider ??
                                        throw new System.ArgumentNullException(nameof(personCheckpointSettingsProvider));

            PersonCheckpointSettingsProvider.SettingsUpdated += PersonCheckpointOnSettingsUpdated;
            
            InitChannels();
        }

        [NotNull] private IChannelsProvider ChannelsProvider { get; }
        [NotNull] private IEventFeed PersonCheckpointEventFeed { get; }
        [NotNull] private IViewModelFactory ViewModelFactory { get; }
        
        [NotNull] public IPersonCheckpointSettingsProvider PersonCheckpointSettingsProvider { get; }

        public IViewModel CurrentViewModel
        {
            get => GetValue<IViewModel>(CurrentViewModelProperty);
            private set => SetValue(CurrentViewModelProperty, value);
        }

        private void InitChannels()
        {
            lock (_lock)
            {
                var markers = new List<Marker>();
                // Duplicate markers may be collected here; Except below yields distinct values.
                foreach (var condition in PersonCheckpointSettingsProvider.PersonCheckpointConditions)
                {
                    markers.Add(condition.Marker);
                }

                // Only new markers get a channel added. For example, old markers {A, B} and new
                // markers {B, C} add C's channel, remove A and leave B untouched. A marker with no
                // matching channel is skipped here but still stored in _markers, so it is not
                // retried while it stays in the settings.
                foreach (var toAdd in markers.Except(_markers).ToList())
                {
                    var channel = ChannelsProvider.FindAnyChannel(toAdd);
                    if (channel is not null)
                        PersonCheckpointEventFeed.AddChannel(channel);
                }

                // Removal goes by marker, so the channel does not need to be looked up again.
                foreach (var toRemove in _markers.Except(markers).ToList())
                {
                    PersonCheckpointEventFeed.RemoveChannel(toRemove);
                }
                
                _markers = markers;
            }
        }

        private void PersonCheckpointOnSettingsUpdated(object? sender, System.EventArgs e)
        {
            InitChannels();
        }

        protected override Task InitializeAsync()
        {
            // The feed receives the widget first, then starts tracking face recognition, and only
            // after that does ShowRealtime create the feed view model over it.
            PersonCheckpointEventFeed.Initialize(Widget);
            PersonCheckpointEventFeed.TrackAnalyticsConnection(AnalyticsModules.FaceRecognition);
            
            ShowRealtime();

            return base.InitializeAsync();
        }
        
        private void ShowRealtime()
        {
            // Created once and reused each time edit mode is left; only CloseAsync destroys it.
            _eventsViewModel ??= ViewModelFactory.CreateViewModel<PersonCheckpointFeedViewModel>(PersonCheckpointEventFeed);
            
            CurrentViewModel = _eventsViewModel;

            // The settings view model is destroyed when edit mode is left, so the next
            // ShowSettings builds a fresh one.
            if (_editViewModel is not null)
            {
                _editViewModel?.Destroy();
                _editViewModel = null;
            }
        }
        
        private void ShowSettings()
        {
            _editViewModel ??= ViewModelFactory.CreateViewModel<PersonCheckpointSettingsViewModel>(PersonCheckpointEventFeed);
            
            CurrentViewModel = _editViewModel;
        }

        protected override Task CloseAsync()
        {
            // Unsubscribing first stops a later settings update from calling InitChannels on the
            // feed that is about to be disposed.
            PersonCheckpointSettingsProvider.SettingsUpdated -= PersonCheckpointOnSettingsUpdated;
            _eventsViewModel?.Destroy();
            CurrentViewModel = null!;
            PersonCheckpointEventFeed.Dispose();

            return base.CloseAsync();
        }

        public static readonly PropertyData CurrentViewModelProperty = RegisterProperty<PersonCheckpointWidgetViewModel, IViewModel>(x => x.CurrentViewModel);

        protected override void OnPropertyChanged(Catel.Data.AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            
            // IsInEditMode drives the view switch: true shows the settings editor, false shows the
            // live feed.
            if (e.PropertyName == nameof(IsInEditMode))
            {
                if (IsInEditMode) ShowSettings();
                else ShowRealtime();
            }
        }
    }
}
