/*
 * Hosts a filterable list of wagon number events. The owner supplies a CollectionView, and the
 * first time one is set its Filter becomes FilterAll. Changing the Text or IsActive of any of the
 * three FilteredMessage objects, or changing NumberFilter, schedules RefreshListView through one
 * shared 400 ms DelayedAction instead of refreshing at once. RefreshListView then re-runs the
 * filter on the dispatcher thread and executes SelectLastEventCommand if one is bound. Only
 * FilterMessageNumber takes part in the filtering, and an item must be a WagonNumberEventViewModel
 * to be shown.
 */
namespace TelreRex.EventFeed.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Catel.Windows.Threading;
    using Client.Models;
    using Client.SDK;
    using Client.ViewModels;

    /// <summary>
    /// Interaction logic for WagonNumberListView.xaml
    /// </summary>
    public partial class WagonNumberListView : UserControl
    {
        /// <summary>
        /// Shared by every filter source, so changes to different filters all go to the same
        /// delayed refresh.
        /// </summary>
        private readonly DelayedAction _delayedAction;

        /// <summary>
        /// The three filter messages are created here and never replaced, so the FilterMessage
        /// properties are never null; each one gets the same handler.
        /// </summary>
        public WagonNumberListView()
        {
            InitializeComponent();
            FilterMessageNumber = new FilteredMessage();
            FilterMessageModel = new FilteredMessage();
            FilterMessageOwner = new FilteredMessage();
            FilterMessageModel.PropertyChanged += FilterMessage_PropertyChanged;
            FilterMessageNumber.PropertyChanged += FilterMessage_PropertyChanged;
            FilterMessageOwner.PropertyChanged += FilterMessage_PropertyChanged;
            _delayedAction = new DelayedAction(RefreshListView, TimeSpan.FromMilliseconds(400));
        }

        /// <summary>
        /// This relies on SetProperty raising PropertyChanged with the property name; notifications
        /// for any other name are ignored and do not schedule a refresh.
        /// </summary>
        private void FilterMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FilteredMessage.Text) ||
                e.PropertyName == nameof(FilteredMessage.IsActive))
            {
                _delayedAction.Invoke();
            }
        }

        /// <summary>
        /// The work is marshalled to the control's dispatcher because DelayedAction may fire off
        /// the UI thread. Refresh re-evaluates FilterAll for every item, and only then is
        /// SelectLastEventCommand run with a null parameter; if that command is unbound, the
        /// refresh alone happens.
        /// </summary>
        private void RefreshListView()
        {
            Dispatcher.BeginInvokeIfRequired(() =>
            {
                CollectionView.Refresh();
                SelectLastEventCommand?.Execute(null);
            });
        }

        /// <summary>
        /// Filter state, a text plus an on/off flag, kept outside the dependency property system so
        /// its changes reach the list through PropertyChanged.
        /// </summary>
        public class FilteredMessage : NotifyObject
        {
            private bool _isActive;
            private string _text;

            public string Text
            {
                get => _text;
                set => SetProperty(ref _text, value);
            }

            public bool IsActive
            {
                get => _isActive;
                set => SetProperty(ref _isActive, value);
            }
        }

        /// <summary>
        /// Defaults to null; nothing in this class reads or sets it, so it carries a value for
        /// bindings only.
        /// </summary>
        public static readonly DependencyProperty SelectedEventProperty =
            DependencyProperty.Register(nameof(SelectedEvent),
                typeof(WagonNumberEventViewModel), typeof(WagonNumberListView),
                new PropertyMetadata(null));

        public WagonNumberEventViewModel SelectedEvent
        {
            get => (WagonNumberEventViewModel)GetValue(SelectedEventProperty);
            set => SetValue(SelectedEventProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string rather than null; OnPropertyChanged turns each change into a
        /// delayed refresh.
        /// </summary>
        public static readonly DependencyProperty NumberFilterProperty =
            DependencyProperty.Register(nameof(NumberFilter),
                typeof(string), typeof(WagonNumberListView),
                new PropertyMetadata(string.Empty));

        public string NumberFilter
        {
            get => (string)GetValue(NumberFilterProperty);
            set => SetValue(NumberFilterProperty, value);
        }

        public static readonly DependencyProperty ModelFilterProperty =
            DependencyProperty.Register(nameof(ModelFilter),
                typeof(string), typeof(WagonNumberListView),
                new PropertyMetadata(null));

        public string ModelFilter
        {
            get => (string)GetValue(ModelFilterProperty);
            set => SetValue(ModelFilterProperty, value);
        }

        /// <summary>
        /// When a view is assigned, OnPropertyChanged may install FilterAll as its filter.
        /// </summary>
        public static readonly DependencyProperty CollectionViewProperty =
            DependencyProperty.Register(nameof(CollectionView),
                typeof(CollectionView), typeof(WagonNumberListView),
                new PropertyMetadata(null));

        public CollectionView CollectionView
        {
            get => (CollectionView)GetValue(CollectionViewProperty);
            set => SetValue(CollectionViewProperty, value);
        }

        public static readonly DependencyProperty ExpandEventCommandProperty =
            DependencyProperty.Register(nameof(ExpandEventCommand),
                typeof(ICommand), typeof(WagonNumberListView),
                new PropertyMetadata(null));

        public ICommand ExpandEventCommand
        {
            get => (ICommand)GetValue(ExpandEventCommandProperty);
            set => SetValue(ExpandEventCommandProperty, value);
        }
        
        /// <summary>
        /// Optional: RefreshListView executes it after each refresh only when it is not null.
        /// </summary>
        public static readonly DependencyProperty SelectLastEventCommandProperty =
            DependencyProperty.Register(nameof(SelectLastEventCommand),
                typeof(ICommand), typeof(WagonNumberListView),
                new PropertyMetadata(null));

        public ICommand SelectLastEventCommand
        {
            get => (ICommand)GetValue(SelectLastEventCommandProperty);
            set => SetValue(SelectLastEventCommandProperty, value);
        }
        
        public static readonly DependencyProperty GetNextEventsCommandProperty =
            DependencyProperty.Register(nameof(GetNextEventsCommand),
                typeof(ICommand), typeof(WagonNumberListView),
                new PropertyMetadata(null));

        public ICommand GetNextEventsCommand
        {
            get => (ICommand)GetValue(GetNextEventsCommandProperty);
            set => SetValue(GetNextEventsCommandProperty, value);
        }

        public static readonly DependencyProperty EventMenuProperty =
            DependencyProperty.Register(nameof(EventMenu),
                typeof(ContextMenu), typeof(WagonNumberListView),
                new PropertyMetadata(null));

        public ContextMenu EventMenu
        {
            get => (ContextMenu)GetValue(EventMenuProperty);
            set => SetValue(EventMenuProperty, value);
        }

        public static readonly DependencyProperty CountProperty =
            DependencyProperty.Register(nameof(Count),
                typeof(int), typeof(WagonNumberListView),
                new PropertyMetadata(0));

        public int Count
        {
            get => (int)GetValue(CountProperty);
            set => SetValue(CountProperty, value);
        }

        /// <summary>
        /// Get-only and created in the constructor, so XAML binds to the same three instances for
        /// the control's lifetime.
        /// </summary>
        public FilteredMessage FilterMessageNumber { get; }
        public FilteredMessage FilterMessageModel { get; }
        public FilteredMessage FilterMessageOwner { get; }

        public static readonly DependencyProperty ShowItemDetailedInformationProperty =
            DependencyProperty.Register(nameof(ShowItemDetailedInformation),
                typeof(bool), typeof(WagonNumberListView),
                new PropertyMetadata(false));

        public bool ShowItemDetailedInformation
        {
            get => (bool)GetValue(ShowItemDetailedInformationProperty);
            set => SetValue(ShowItemDetailedInformationProperty, value);
        }

        /// <summary>
        /// The base call runs first so normal dependency property handling is done before the
        /// filter wiring reacts.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == CollectionViewProperty)
            {
                // FilterAll is installed only on a change from null to a view; replacing one
                // non-null view with another leaves the new view's filter untouched, while setting
                // null and then a view installs it again.
                if (IsPropertyInitialized(e))
                {
                    CollectionView.Filter = FilterAll;
                }
            }
            else if (e.Property == NumberFilterProperty)
            {
                _delayedAction.Invoke();
            }
        }

        /// <summary>
        /// True only for a change from null to a non-null value, for example null → view; a change
        /// view → view or view → null gives false.
        /// </summary>
        static bool IsPropertyInitialized(DependencyPropertyChangedEventArgs e)
        {
            return e.OldValue == null && e.NewValue != null;
        }
        /// <summary>
        /// Returns true, keeping the item, whenever the number filter is empty or switched off. For
        /// example, an inactive filter with text "42" keeps every item.
        /// </summary>
        bool FilteringNumber(object o)
        {
            var filter = FilterMessageNumber.Text;
            if (string.IsNullOrEmpty(filter) ||
                !FilterMessageNumber.IsActive)
            {
                return true;
            }
            // Once the filter is active and non-empty, an item stays only if it is a
            // WagonNumberEventViewModel whose Number passes ContainsIgnoreCase against the filter
            // text.
            if (o is WagonNumberEventViewModel ev &&
                ev.Number.ContainsIgnoreCase(filter))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Items that are not WagonNumberEventViewModel are rejected even when every filter is off.
        /// FilterMessageModel and FilterMessageOwner only schedule refreshes; this method consults
        /// the number filter alone.
        /// </summary>
        bool FilterAll(object o)
        {
            if (o is WagonNumberEventViewModel e &&
                FilteringNumber(e))
            {
                return true;
            }
            return false;
        }
    }
}
