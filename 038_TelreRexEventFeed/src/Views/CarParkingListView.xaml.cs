/*
 * Code-behind for a parking list control whose data, commands and context menu arrive through
 * dependency properties set by the hosting XAML. When a CollectionView is first assigned, the
 * control chains its own number filter after the view's existing filter and sorts items by enter
 * timestamp, newest first. Filter state lives in FilterMessageNumber; changes to its Text or
 * IsActive, and to NumberFilter, go through one DelayedAction which, after 400 ms, refreshes the
 * view on the dispatcher and then runs SelectLastEventCommand. Items that are not ParkingViewModel
 * never pass the filter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Catel.MVVM;
using Catel.Windows.Threading;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
#pragma warning disable CS0618

namespace TelreRex.EventFeed.Views
{
    /// <summary>
    /// Interaction logic for CarParkingListView.xaml
    /// </summary>
    public partial class CarParkingListView : UserControl
    {
        public static readonly DependencyProperty SelectedEventProperty = DependencyProperty.Register(
            nameof(SelectedEvent), typeof(ParkingViewModel), typeof(CarParkingListView), new PropertyMetadata(default(ParkingViewModel)));

        /// <summary>
        /// Any change to this value, including one from a binding, schedules the same delayed
        /// refresh as a FilterMessageNumber edit, via OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty NumberFilterProperty = DependencyProperty.Register(
            nameof(NumberFilter), typeof(string), typeof(CarParkingListView), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ModelFilterProperty = DependencyProperty.Register(
            nameof(ModelFilter), typeof(string), typeof(CarParkingListView), new PropertyMetadata(null));

        /// <summary>
        /// Supplied by the host; only its first non-null assignment gets the wrapping filter and
        /// the sort, see OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register(
            nameof(CollectionView), typeof(CollectionView), typeof(CarParkingListView), new PropertyMetadata(null));

        public static readonly DependencyProperty TotalCountEventsProperty = DependencyProperty.Register(
            nameof(TotalCountEvents), typeof(int), typeof(CarParkingListView), new PropertyMetadata(0));

        public static readonly DependencyProperty ExpandEnterEventCommandProperty = DependencyProperty.Register(
            nameof(ExpandEnterEventCommand), typeof(Command<ParkingViewModel>), typeof(CarParkingListView), new PropertyMetadata(null));

        public static readonly DependencyProperty ExpandExitEventCommandProperty = DependencyProperty.Register(
            nameof(ExpandExitEventCommand), typeof(Command<ParkingViewModel>), typeof(CarParkingListView), new PropertyMetadata(null));

        /// <summary>
        /// Executed with a null parameter after every delayed refresh; when unset, the refresh
        /// simply skips it.
        /// </summary>
        public static readonly DependencyProperty SelectLastEventCommandProperty = DependencyProperty.Register(
            nameof(SelectLastEventCommand), typeof(ICommand), typeof(CarParkingListView), new PropertyMetadata(null));

        public static readonly DependencyProperty AddParkingCommandProperty = DependencyProperty.Register(
            nameof(AddParkingCommand), typeof(ICommand), typeof(CarParkingListView), new PropertyMetadata(null));

        public static readonly DependencyProperty CloseParkingCommandProperty = DependencyProperty.Register(
            nameof(CloseParkingCommand), typeof(ICommand), typeof(CarParkingListView), new PropertyMetadata(null));

        public static readonly DependencyProperty EventMenuProperty = DependencyProperty.Register(
            nameof(EventMenu), typeof(ContextMenu), typeof(CarParkingListView), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowItemDetailedInformationProperty = DependencyProperty.Register(
            nameof(ShowItemDetailedInformation), typeof(bool), typeof(CarParkingListView), new PropertyMetadata(false));

        public static readonly DependencyProperty OnlyActualViewProperty = DependencyProperty.Register(
            nameof(OnlyActualView), typeof(bool), typeof(CarParkingListView), new PropertyMetadata(false));

        /// <summary>
        /// Shared by both filter triggers, so text edits, IsActive toggles and NumberFilter changes
        /// all end in the same RefreshListView call.
        /// </summary>
        private readonly DelayedAction _delayedAction;

        /// <summary>
        /// Конструктор окна просмотра событий.
        /// Для корректного использования необходимо определить ContextMenu, CollectionView
        /// путем переопределения стилей в родительких ресурсах.
        /// </summary>
        public CarParkingListView()
        {
            InitializeComponent();
            // The subscription wires FilterMessageNumber edits to the delayed refresh;
            // FilteringNumber reads this same instance.
            FilterMessageNumber = new FilteredMessage();
            FilterMessageNumber.PropertyChanged += FilterMessage_PropertyChanged;
            // RefreshListView runs after the 400 ms delay given here.
            _delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(400));
        }

        private void FilterMessage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notifications for any other property name are ignored, since the filter reads only
            // these two values.
            if (e.PropertyName is nameof(FilterMessageNumber.Text) or nameof(FilterMessageNumber.IsActive))
                _delayedAction.Invoke();
        }

        private void RefreshListView()
        {
            // The refresh and the command run on the control's dispatcher, as the CollectionView
            // and bound command belong to the UI thread; SelectLastEventCommand runs after Refresh
            // so it sees the newly filtered and sorted items.
            Dispatcher.BeginInvokeIfRequired(() =>
            {
                CollectionView?.Refresh();
                SelectLastEventCommand?.Execute(null);
            });
        }

        public ParkingViewModel SelectedEvent
        {
            get { return (ParkingViewModel)GetValue(SelectedEventProperty); }
            set { SetValue(SelectedEventProperty, value); }
        }

        public string NumberFilter
        {
            get { return (string)GetValue(NumberFilterProperty); }
            set { SetValue(NumberFilterProperty, value); }
        }

        public string ModelFilter
        {
            get { return (string)GetValue(ModelFilterProperty); }
            set { SetValue(ModelFilterProperty, value); }
        }

        public CollectionView CollectionView
        {
            get { return (CollectionView)GetValue(CollectionViewProperty); }
            set { SetValue(CollectionViewProperty, value); }
        }

        public int TotalCountEvents
        {
            get { return (int)GetValue(TotalCountEventsProperty); }
            set { SetValue(TotalCountEventsProperty, value); }
        }

        public Command<ParkingViewModel> ExpandEnterEventCommand
        {
            get { return (Command<ParkingViewModel>)GetValue(ExpandEnterEventCommandProperty); }
            set { SetValue(ExpandEnterEventCommandProperty, value); }
        }

        public Command<ParkingViewModel> ExpandExitEventCommand
        {
            get { return (Command<ParkingViewModel>)GetValue(ExpandExitEventCommandProperty); }
            set { SetValue(ExpandExitEventCommandProperty, value); }
        }

        public ICommand SelectLastEventCommand
        {
            get { return (ICommand)GetValue(SelectLastEventCommandProperty); }
            set { SetValue(SelectLastEventCommandProperty, value); }
        }

        public ICommand AddParkingCommand
        {
            get { return (ICommand)GetValue(AddParkingCommandProperty); }
            set { SetValue(AddParkingCommandProperty, value); }
        }

        public ICommand CloseParkingCommand
        {
            get { return (ICommand)GetValue(CloseParkingCommandProperty); }
            set { SetValue(CloseParkingCommandProperty, value); }
        }

        public ContextMenu EventMenu
        {
            get { return (ContextMenu)GetValue(EventMenuProperty); }
            set { SetValue(EventMenuProperty, value); }
        }

        public bool OnlyActualView
        {
            get { return (bool)GetValue(OnlyActualViewProperty); }
            set { SetValue(OnlyActualViewProperty, value); }
        }

        /// <summary>
        /// Показывать дополнительную информацию в элементах списка.
        /// </summary>
        public bool ShowItemDetailedInformation
        {
            get { return (bool)GetValue(ShowItemDetailedInformationProperty); }
            set { SetValue(ShowItemDetailedInformationProperty, value); }
        }

        /// <summary>
        /// Get-only and assigned once in the constructor, so bindings keep the same instance for
        /// the control's lifetime.
        /// </summary>
        public FilteredMessage FilterMessageNumber { get; }

        public FilteredMessage FilterMessageModel { get; }

        public FilteredMessage FilterMessageOwner { get; }

        /// <summary>
        /// Called for every dependency property change on this control; only CollectionView and
        /// NumberFilter are handled here, and the base call keeps WPF's own change handling.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == CollectionViewProperty)
            {
                // The guard limits wrapping to the null-to-non-null transition; wrapping an
                // already wrapped view again would nest FilterAll inside itself and add a second
                // sort description. Replacing one non-null view with another skips this block.
                if (IsPropertyInitialized(e))
                {
                    // Оборачиваем CollectionView,чтобы применить внешний фильтр
                    // вместе со своим внутренним. Внешний выполняется первым.
                    var baseFilter = CollectionView.Filter;
                    // Capturing baseFilter before the assignment keeps the host's original
                    // predicate; reading CollectionView.Filter inside the lambda would make the
                    // filter call itself.
                    CollectionView.Filter = o => FilterAll(o, baseFilter);

                    // Оборачиваем CollectionView, чтобы отображать массив в обратном порядке.
                    CollectionView.SortDescriptions.Add(
                        new SortDescription("EnterEvent.Timestamp", ListSortDirection.Descending));
                }
            }
            else if (e.Property == NumberFilterProperty)
                _delayedAction.Invoke();
        }

        /// <summary>
        /// True only when the old value is null and the new one is not: null to a view gives true,
        /// view A to view B gives false.
        /// </summary>
        private static bool IsPropertyInitialized(DependencyPropertyChangedEventArgs e)
        {
            return e.OldValue == null && e.NewValue != null;
        }

        /// <summary>
        /// Empty filter text or an inactive filter lets every item through; e.g. Text "A12" with
        /// IsActive false keeps all items, while with IsActive true an item numbered "XA123" passes
        /// only if ContainsIgnoreCase on its Number matches "A12".
        /// </summary>
        private bool FilteringNumber(object o)
        {
            string filterText = FilterMessageNumber.Text;
            if (string.IsNullOrEmpty(filterText) || !FilterMessageNumber.IsActive)
                return true;

            if (o is ParkingViewModel @event)
                if (@event.Number.ContainsIgnoreCase(filterText))
                    return true;

            return false;
        }

        /// <summary>
        /// Runs the host's filter first and rejects when it returns false; a null baseFilter counts
        /// as passing. After that only ParkingViewModel items can pass, and only if FilteringNumber
        /// accepts them.
        /// </summary>
        private bool FilterAll(object o, System.Predicate<object> baseFilter)
        {
            if (baseFilter != null && !baseFilter(o))
                return false;

            if (o is ParkingViewModel @event)
                if (FilteringNumber(@event))
                    return true;

            return false;
        }

        /// <summary>
        /// Bindable pair of filter text and on/off flag; setters go through SetProperty, and the
        /// control listens to this object's PropertyChanged to trigger refreshes.
        /// </summary>
        public class FilteredMessage : NotifyObject
        {
            private bool _isActive;
            private string _text;

            public string Text
            {
                get { return _text; }
                set { SetProperty(ref _text, value); }
            }

            public bool IsActive
            {
                get { return _isActive; }
                set { SetProperty(ref _isActive, value); }
            }
        }
    }
}

#pragma warning restore CS0618
