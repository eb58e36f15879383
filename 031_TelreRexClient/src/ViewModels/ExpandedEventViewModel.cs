using System;
using System.Threading.Tasks;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// One event shown large (009's ExpandedEventView), in the preview mode chosen by
    /// SetEventViewStateCommand; opened from a list, it steps through that list's events.
    /// Its opener awaits Completion; CloseWait(false) closes it.
    /// </summary>
    public class ExpandedEventViewModel : WaitableViewModel<bool>
    {
        private readonly ExpandEventParameter _parameter;
        private readonly EventControllerFactory _eventControllerFactory;
        private EventPreviewMode _mode = EventPreviewMode.EventView;
        private EventContext _context;
        private bool _canMoveNext;
        private bool _canMovePrev;

        public ExpandedEventViewModel(ExpandEventParameter parameter, EventControllerFactory eventControllerFactory)
            : this(parameter.Event, eventControllerFactory)
        {
            _parameter = parameter;
            ChangeStateNavigationButtons();
        }

        public ExpandedEventViewModel(AnalyticsEventViewModel analyticsEvent, EventControllerFactory eventControllerFactory)
        {
            _eventControllerFactory = eventControllerFactory ?? throw new ArgumentNullException(nameof(eventControllerFactory));
            Context = new EventContext(analyticsEvent, eventControllerFactory);
            SetEventViewStateCommand = new TaskCommand<EventPreviewMode>(SetEventViewStateAsync);
            NextCommand = new TaskCommand(() => MoveAsync(_parameter?.GetNextItemAsync), () => CanMoveNext);
            PrevCommand = new TaskCommand(() => MoveAsync(_parameter?.GetPrevItemAsync), () => CanMovePrev);
            CloseCommand = new Command(() => CloseWait(false));
        }

        public EventContext Context
        {
            get => _context;
            private set { _context = value; RaisePropertyChanged(nameof(Context)); }
        }

        public AnalyticsEventViewModel AnalyticsEvent => Context.AnalyticsEvent;

        public bool CanMoveNext
        {
            get => _canMoveNext;
            private set { _canMoveNext = value; RaisePropertyChanged(nameof(CanMoveNext)); }
        }

        public bool CanMovePrev
        {
            get => _canMovePrev;
            private set { _canMovePrev = value; RaisePropertyChanged(nameof(CanMovePrev)); }
        }

        public TaskCommand<EventPreviewMode> SetEventViewStateCommand { get; }
        public TaskCommand NextCommand { get; }
        public TaskCommand PrevCommand { get; }
        public Command CloseCommand { get; }

        /// <summary>
        /// Called by the opener when its list changes: next and previous follow the list.
        /// </summary>
        public void ChangeStateNavigationButtons()
        {
            CanMoveNext = _parameter?.CanMoveNext?.Invoke() == true;
            CanMovePrev = _parameter?.CanMovePrev?.Invoke() == true;
        }

        private async Task SetEventViewStateAsync(EventPreviewMode mode)
        {
            _mode = mode;
            await Context.SetStateAsync(mode).ConfigureAwait(true);
        }

        /// <summary>
        /// Shows the neighbour event in the same mode and makes it the list's current item.
        /// </summary>
        private async Task MoveAsync(Func<Task<AnalyticsEventViewModel>> getItemAsync)
        {
            if (getItemAsync == null)
                return;
            var item = await getItemAsync().ConfigureAwait(true);
            if (item == null)
                return;
            var old = Context;
            Context = new EventContext(item, _eventControllerFactory);
            RaisePropertyChanged(nameof(AnalyticsEvent));
            old.Dispose();
            _parameter.MoveCurrentTo?.Invoke(item);
            ChangeStateNavigationButtons();
            await Context.SetStateAsync(_mode).ConfigureAwait(true);
        }

        protected override async Task CloseAsync()
        {
            Context.Dispose();
            CloseWait(false);
            await base.CloseAsync().ConfigureAwait(true);
        }
    }
}
