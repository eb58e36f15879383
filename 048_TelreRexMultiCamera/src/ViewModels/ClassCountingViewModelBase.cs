/*
 * Base view model for lists of class-counting alarm events. It holds an object-type filter, the
 * selected event, a detail view for one expanded event and an optional events-on-map dialog, each
 * created through injected factories. The filter's Refresh event re-runs the list view that a
 * derived class assigns, and ActionFilter decides per event whether it passes. InitializeAsync
 * mirrors map availability and subscribes to its changes; CloseAsync removes both subscriptions
 * and destroys the filter. The expand and map commands destroy any earlier child view model before
 * creating a new one, so at most one of each is live.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using System;
using System.Threading.Tasks;

namespace TelreRex.MultiCamera.ViewModels
{
    public abstract class ClassCountingViewModelBase : ViewModelBase
    {
        protected IViewModelFactory ViewModelFactory { get; }
        protected IAnalyticsEventsFactory AnalyticsEventsFactory { get; }
        IEventsOnMapFactory EventsOnMapFactory { get; }

        /// <summary>
        /// Catel-registered so bindings are notified; the private setter is used once, in the
        /// constructor.
        /// </summary>
        public static readonly PropertyData EventsFilterViewModelProperty = RegisterProperty<ClassCountingViewModelBase, ObjectsFilterViewModel>(x => x.ObjectsFilterViewModel);
        /// <summary>
        /// Exposes ActionFilter as a delegate, so outside code can apply the filter to each event
        /// without reaching the private method.
        /// </summary>
        public Func<ClassCountingAlarmEventViewModel, bool> ActionFilterObjectTypes { get; }
        /// <summary>
        /// Derived classes assign this; until they do, filter refreshes are ignored.
        /// </summary>
        public System.Windows.Data.CollectionView AnalyticsEventsListView { get; protected set; }
        public ObjectsFilterViewModel ObjectsFilterViewModel
        {
            get { return GetValue<ObjectsFilterViewModel>(EventsFilterViewModelProperty); }
            private set { SetValue<ObjectsFilterViewModel>(EventsFilterViewModelProperty, value); }
        }

        public static readonly PropertyData SelectedEventProperty = RegisterProperty<ClassCountingViewModelBase, ClassCountingAlarmEventViewModel>(x => x.SelectedEvent);
        public ClassCountingAlarmEventViewModel SelectedEvent
        {
            get { return GetValue<ClassCountingAlarmEventViewModel>(SelectedEventProperty); }
            set { SetValue<ClassCountingAlarmEventViewModel>(SelectedEventProperty, value); }
        }

        public static readonly PropertyData ExpandedEventViewModelProperty = RegisterProperty<ClassCountingViewModelBase, ExpandedEventViewModel>(x => x.ExpandedEventViewModel);
        public ExpandedEventViewModel ExpandedEventViewModel
        {
            get { return GetValue<ExpandedEventViewModel>(ExpandedEventViewModelProperty); }
            private set { SetValue<ExpandedEventViewModel>(ExpandedEventViewModelProperty, value); }
        }

        public static readonly PropertyData EventsOnMapViewModelProperty = RegisterProperty<MultiCameraFeedViewModel, ViewModelBase>(x => x.EventsOnMapViewModel);
        public bool IsEventsOnMapViewAccessible
        {
            get { return GetValue<bool>(ObjectMapAvailableProperty); }
            private set { SetValue<bool>(ObjectMapAvailableProperty, value); }
        }
        public static readonly PropertyData ObjectMapAvailableProperty = RegisterProperty<MultiCameraFeedViewModel, bool>(x => x.IsEventsOnMapViewAccessible);

        public ViewModelBase EventsOnMapViewModel
        {
            get { return GetValue<ViewModelBase>(EventsOnMapViewModelProperty); }
            private set { SetValue<ViewModelBase>(EventsOnMapViewModelProperty, value); }
        }
        public Command<AnalyticsEventViewModel> ExpandEventCommand { get; }
        public Command ShowEventsOnMapCommand { get; }

        protected ClassCountingViewModelBase(IViewModelFactory viewModelFactory, IAnalyticsEventsFactory analyticsEventsFactory, IEventsOnMapFactory eventsOnMapFactory)
        {
            // All three factories are required, so later calls can use them without null checks.
            this.ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            this.AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
            this.EventsOnMapFactory = eventsOnMapFactory ?? throw new ArgumentNullException(nameof(eventsOnMapFactory));

            this.ExpandEventCommand = new Command<AnalyticsEventViewModel>(ExpandEvent);
            this.ObjectsFilterViewModel = viewModelFactory.CreateViewModel<ObjectsFilterViewModel>();
            // This handler is removed again in CloseAsync.
            this.ObjectsFilterViewModel.Refresh += EventsFilterViewModel_Refresh;
            this.ShowEventsOnMapCommand = new Command(ShowEventsOnMap);

            this.ActionFilterObjectTypes = ActionFilter;
        }

        protected override Task InitializeAsync()
        {
            // Read the current value before subscribing, so the flag is right even if availability
            // never changes.
            IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
            EventsOnMapFactory.IsAvailableChanged += EventsOnMapFactory_IsAvailableChanged;
            return base.InitializeAsync();
        }

        private void EventsOnMapFactory_IsAvailableChanged(object? sender, EventArgs e)
        {
            IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
        }

        void ShowEventsOnMap()
        {
            // Destroys any dialog already open before a new one replaces it.
            CloseEventsOnMapViewModel();
            // Passes its own close method as a callback, so the dialog can destroy itself and
            // clear this property.
            EventsOnMapViewModel = EventsOnMapFactory.CreateDialog(SelectedEvent.Events, CloseEventsOnMapViewModel);
        }

        private void CloseEventsOnMapViewModel()
        {
            // With no dialog open this does nothing, so repeated closes are harmless.
            EventsOnMapViewModel?.Destroy();
            EventsOnMapViewModel = null;
        }

        private async void ExpandEvent(AnalyticsEventViewModel ev)
        {
            ExpandedEventViewModel? vm = null;
            try
            {
                // Computed before the current view is destroyed, so a failure here leaves the
                // existing expanded view in place.
                var expandParameter = SelectedEvent.GetExpandedParameter(ev);
                this.ExpandedEventViewModel?.Destroy();
                vm = ViewModelFactory.CreateViewModel<ExpandedEventViewModel>(expandParameter);
                this.ExpandedEventViewModel = vm;
                // Keeps this call alive until the expanded view completes, so the finally block
                // runs only after that.
                if (vm != null)
                    await vm.Completion;
            }
            catch (Exception e)
            {
                // Errors are only traced, because an exception leaving an async void method would
                // be raised on the synchronization context.
                System.Diagnostics.Trace.WriteLine(e);
            }
            finally
            {
                // Runs after completion or failure, so the expanded view never outlives this call.
                // A view replaced by a later call was already destroyed by that call.
                if (ExpandedEventViewModel == vm)
                {
                    vm?.Destroy();
                    ExpandedEventViewModel = null;
                }
            }
        }

        private void EventsFilterViewModel_Refresh(object? sender, EventArgs e)
        {
            // Re-evaluates the filter for every item in the list view after the filter settings
            // change.
            AnalyticsEventsListView?.Refresh();
        }

        bool ActionFilter(ClassCountingAlarmEventViewModel ev)
        {
            // The runtime type of the event's class object is checked; for example, an event with
            // no ObjectClassType passes null to IsAcceptable.
            return ObjectsFilterViewModel.IsAcceptable(ev.ObjectClassType?.GetType());
        }

        protected override Task CloseAsync()
        {
            // Undoes the subscriptions made in the constructor and in InitializeAsync, then
            // destroys the filter it created.
            ObjectsFilterViewModel.Refresh -= EventsFilterViewModel_Refresh;
            EventsOnMapFactory.IsAvailableChanged -= EventsOnMapFactory_IsAvailableChanged;
            ObjectsFilterViewModel.Destroy();
            return base.CloseAsync();
        }
    }
}
