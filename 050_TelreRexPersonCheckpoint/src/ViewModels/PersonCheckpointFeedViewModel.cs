using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.PersonCheckpoint.Core;
using TelreRex.UICommon;

namespace TelreRex.PersonCheckpoint.ViewModels
{
    /// <summary>
    /// The live feed of checkpoint sessions: the feed's sessions, one open dialog at a time below
    /// them (a session's persons, to correct them, or the search of past sessions).
    /// </summary>
    public class PersonCheckpointFeedViewModel : ViewModelBase
    {
        public static readonly PropertyData EventFeedProperty = RegisterProperty<PersonCheckpointFeedViewModel, IEventFeed>(x => x.EventFeed);

        public static readonly PropertyData EventsProperty = RegisterProperty<PersonCheckpointFeedViewModel, EventsCollection>(x => x.Events);

        public static readonly PropertyData EventImageSizeProperty = RegisterProperty<PersonCheckpointFeedViewModel, int>(x => x.EventImageSize, 200);

        public static readonly PropertyData SelectedEventProperty = RegisterProperty<PersonCheckpointFeedViewModel, PersonCheckpointSessionViewModel>(x => x.SelectedEvent);

        public static readonly PropertyData BottomViewModelProperty = RegisterProperty<PersonCheckpointFeedViewModel, HeaderedDialogViewModel>(x => x.BottomViewModel);

        public PersonCheckpointFeedViewModel(IEventFeed eventFeed, IViewModelFactory viewModelFactory)
        {
            EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            FindSessionsCommand = new Command(FindSessions);
            OpenCheckpointEventCommand = new Command<PersonCheckpointSessionViewModel>(OpenCheckpointEvent);
        }

        [Model(SupportIEditableObject = false)]
        private IEventFeed EventFeed
        {
            get => GetValue<IEventFeed>(EventFeedProperty);
            set => SetValue(EventFeedProperty, value);
        }

        private IViewModelFactory ViewModelFactory { get; }

        [ViewModelToModel(nameof(EventFeed), "Events")]
        public EventsCollection Events => GetValue<EventsCollection>(EventsProperty);

        [ViewModelToModel(nameof(EventFeed), "EventImageSize")]
        public int EventImageSize
        {
            get => GetValue<int>(EventImageSizeProperty);
            set => SetValue(EventImageSizeProperty, value);
        }

        public PersonCheckpointSessionViewModel SelectedEvent
        {
            get => GetValue<PersonCheckpointSessionViewModel>(SelectedEventProperty);
            set => SetValue(SelectedEventProperty, value);
        }

        public HeaderedDialogViewModel BottomViewModel
        {
            get => GetValue<HeaderedDialogViewModel>(BottomViewModelProperty);
            private set => SetValue(BottomViewModelProperty, value);
        }

        public Command FindSessionsCommand { get; }

        public Command<PersonCheckpointSessionViewModel> OpenCheckpointEventCommand { get; }

        private PersonCheckpointWidget Widget => (PersonCheckpointWidget)EventFeed.Widget;

        private void FindSessions()
        {
            var parameter = new FindPersonCheckpointsSessionsParameter
            {
                Channels = EventFeed.Channels,
                LeftLength = Widget.LeftLength,
                RightLength = Widget.RightLength
            };
            ShowBottomViewModel(ViewModelFactory.CreateViewModel<FindPersonCheckpointsSessionsViewModel>(parameter));
        }

        private void OpenCheckpointEvent(PersonCheckpointSessionViewModel session)
        {
            if (session is null)
                return;
            ShowBottomViewModel(ViewModelFactory.CreateViewModel<PersonCheckpointChangingEventViewModel>(session));
        }

        private void ShowBottomViewModel(HeaderedDialogViewModel viewModel)
        {
            CloseBottomViewModel();
            if (viewModel is null)
                return;
            viewModel.CloseViewModel += BottomViewModel_CloseViewModel;
            BottomViewModel = viewModel;
        }

        private void CloseBottomViewModel()
        {
            if (BottomViewModel is null)
                return;
            BottomViewModel.CloseViewModel -= BottomViewModel_CloseViewModel;
            BottomViewModel.Destroy();
            BottomViewModel = null;
        }

        private void BottomViewModel_CloseViewModel(object sender, EventArgs e)
        {
            CloseBottomViewModel();
        }

        protected override Task CloseAsync()
        {
            CloseBottomViewModel();
            return base.CloseAsync();
        }
    }
}
