/*
 * Keeps an observable list of condition view models in step with a condition provider and exposes
 * a filtered, sortable view of it for binding. The constructor fills the list from the provider's
 * current conditions. Afterwards, add notifications create view models and remove notifications
 * destroy and drop them, both under the same lock. Subclasses choose the view model type through
 * CreateViewModel. The view hides deleted conditions and names lacking the search text, and
 * refreshes when the search text changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.SDK;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Linq;
using Catel.Data;
using System.Collections.Specialized;
using TelreRex.Client.Models;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public abstract class ConditionsViewModel : ViewModelBase
	{
        /// <summary>
        /// Created on first access to SourceConditions, so the view always wraps Conditions.
        /// </summary>
        private ListCollectionView _view;
        /// <summary>
        /// Serializes the initial fill and change notifications on Conditions.
        /// </summary>
        private readonly object _lock = new();
		private readonly bool _isFindingChanges;
		/// <summary>
		/// Forwards collection changes of the provider's AllConditions to OnCollectionChanged.
		/// </summary>
		private readonly ChangeNotificationWrapper _channelsNotification;

        protected ConditionsViewModel(IConditionProvider conditionProvider, IViewModelFactory viewModelFactory)
		{
			ConditionProvider = conditionProvider ?? throw new ArgumentNullException(nameof(conditionProvider));
			ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

			// Subscribing before InitRules means conditions added during the fill are not missed,
			// and the shared lock keeps the two from interleaving.
			_channelsNotification = new ChangeNotificationWrapper(ConditionProvider.AllConditions);
            _channelsNotification.CollectionChanged += OnCollectionChanged;

			// CreateViewModel runs here, inside the base constructor, before any subclass
			// constructor body, so overrides may use only members already set, such as
			// ViewModelFactory.
			InitRules();
			// The direction is read from IsSortNameAscend each time the command runs, not when it
			// is created.
			SortNameCommand = new Command(() => Sort(nameof(ConditionBaseViewModel.Name)));
			// Set here because Sort calls FindIndex and Insert on this list, and its property is
			// registered without a default value.
			SortPropertyDirections = new List<SortPropertyDirection>();
		}
        #region Properties

        public IConditionProvider ConditionProvider { get; }
        public IViewModelFactory ViewModelFactory { get; }
        public string SearchingText
        {
            get => GetValue<string>(SearchingTextProperty);
            set => SetValue(SearchingTextProperty, value);
        }
        /// <summary>
        /// Counts all provider conditions, including deleted ones the view hides.
        /// </summary>
        public int ConditionsCount => ConditionProvider.AllConditions.Count;
        public ConditionBaseViewModel SelectedItem
        {
            get => GetValue<ConditionBaseViewModel>(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value, !_isFindingChanges);
        }
        public ObservableCollection<ConditionBaseViewModel> Conditions { get; } = new();
        public ListCollectionView SourceConditions => _view ??= CreateView();
        public Command<ConditionBaseViewModel> AddConditionToFeedCommand { get; set; }
        public Command SortNameCommand { get; }
        public bool IsSortNameAscend
        {
            get { return GetValue<bool>(IsSortNameAscendProperty); }
            set { SetValue(IsSortNameAscendProperty, value); }
        }
        public int SearchSelectedIndex
        {
            get { return GetValue<int>(SearchSelectedIndexProperty); }
            set { SetValue(SearchSelectedIndexProperty, value); }
        }
        public List<SortPropertyDirection> SortPropertyDirections
        {
            get { return GetValue<List<SortPropertyDirection>>(SortPropertyDirectionsProperty); }
            set { SetValue(SortPropertyDirectionsProperty, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Also called from the base constructor, before subclass constructors run.
        /// </summary>
        protected abstract ConditionBaseViewModel CreateViewModel(ConditionBase @base);
        public Task UpdateConditions()
		{
            return ConditionProvider.UpdateConditions();
		}

		private void Sort(string propertyName)
		{
			var sortDirection = ListSortDirection.Ascending;
			if (propertyName == nameof(ConditionBaseViewModel.Name))
			{
				sortDirection = IsSortNameAscend ? ListSortDirection.Ascending : ListSortDirection.Descending;
			}
			var so = new SortPropertyDirection(){PropertyName = propertyName, SortDirection = sortDirection};
			Sort(new List<SortPropertyDirection> {so});

			// Keeps the history most recent first: with [Date, Name], sorting by Name again gives
			// [Name, Date].
			var index = SortPropertyDirections.FindIndex(x => x.PropertyName == propertyName);
			if (index < 0)
			{
				SortPropertyDirections.Insert(0, new SortPropertyDirection(){PropertyName = propertyName, SortDirection = sortDirection});
			}
			else
			{
				SortPropertyDirections.RemoveAt(index);
				SortPropertyDirections.Insert(0, so);
			}
		}

		/// <summary>
		/// A key already sorted on moves to the front with its new direction. A new key is appended
		/// and ranks below existing keys until it is sorted again. For example, with [Date asc] a
		/// first Name sort gives [Date asc, Name asc], and a second gives [Name, Date].
		/// </summary>
		private void Sort(IEnumerable<SortPropertyDirection> sorts)
		{
			var view = SourceConditions;
			foreach (var sort in sorts)
			{
				if (view.SortDescriptions.Any(w => w.PropertyName == sort.PropertyName))
				{
					var p = view.SortDescriptions.FirstOrDefault(p => p.PropertyName == sort.PropertyName);
					var i = view.SortDescriptions.IndexOf(p);
					view.SortDescriptions.RemoveAt(i);
					view.SortDescriptions.Insert(0, new SortDescription(sort.PropertyName, sort.SortDirection));
				}
				else
				{
					view.SortDescriptions.Add(new SortDescription(sort.PropertyName, sort.SortDirection));
				}
			}
			// Refresh reapplies both the sort and the filter.
			view.Refresh();
		}

		private void InitRules()
		{
			lock (_lock)
			{
				foreach (var condition in ConditionProvider.AllConditions)
				{
					Conditions.Add(CreateViewModel(condition));
				}
			}
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			lock (_lock)
			{
				// Only Add and Remove are mirrored; Replace, Move and Reset leave Conditions
				// unchanged.
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
						foreach (var eNewItem in e.NewItems.OfType<ConditionBase>())
						{
							Conditions.Add(CreateViewModel(eNewItem));
						}
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (var eNewItem in e.OldItems.OfType<ConditionBase>())
						{
							// Matched by ID, first match only; a removed condition with no view
							// model is ignored.
							var viewModel = Conditions.FirstOrDefault(x => eNewItem.ID == x.ID);
							if (viewModel != null)
							{
								// The view model is destroyed before it leaves the list.
								OnDelete(viewModel);
								Conditions.Remove(viewModel);
							}
						}
						break;
					case NotifyCollectionChangedAction.Replace:
					case NotifyCollectionChangedAction.Move:
					case NotifyCollectionChangedAction.Reset:
						break;
				}
			}
		}

		private ListCollectionView CreateView()
		{
			var view = new ListCollectionView(Conditions) {IsLiveFiltering = true};
			view.Filter = OnFilter;
			view.Refresh();
			// Makes the first visible condition current, if any.
			view.MoveCurrentToFirst();

			return view;
		}


		#endregion

		#region Searching

		/// <summary>
		/// Defaults to empty, which shows every non-deleted condition; each change refreshes the
		/// view to re-filter.
		/// </summary>
		public static readonly PropertyData SearchingTextProperty = RegisterProperty<ConditionsViewModel, string>(x => x.SearchingText, string.Empty, OnSearchingTextCallback);

		private static void OnSearchingTextCallback(ConditionsViewModel viewModel, AdvancedPropertyChangedEventArgs e)
		{
			viewModel.SourceConditions.Refresh();
		}

		/// <summary>
		/// Filters each row: non-condition rows are hidden, then deleted ones. An empty search
		/// shows the rest; otherwise the name must contain the text under the current culture,
		/// ignoring case. For example, "gate" matches "Main Gate".
		/// </summary>
		private bool OnFilter(object obj)
		{
			if (obj is ConditionBaseViewModel condition)
			{
                if (condition.IsDeleted)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(SearchingText))
				{
					return true;
				}

                return CultureInfo.CurrentCulture.CompareInfo.IndexOf(condition.Name, SearchingText, CompareOptions.IgnoreCase) >= 0;
			}

			return false;
		}

		private void OnDelete(ConditionBaseViewModel obj)
		{
			CatelViewModelHelper.Destroy(obj);
		}

		public static readonly PropertyData SelectedItemProperty = RegisterProperty<ConditionsViewModel, ConditionBaseViewModel>(x => x.SelectedItem);
		#endregion

        /// <summary>
        /// An unknown ID leaves the selection unchanged.
        /// </summary>
        public void SelectCondition(string conditionID)
        {
            var newSelectedCondition = Conditions.FirstOrDefault(x => x.ID == conditionID);
            if (newSelectedCondition != null)
            {
                SelectedItem = newSelectedCondition;
            }
        }
		#region property

        /// <summary>
        /// Defaults to true, so the first name sort is ascending.
        /// </summary>
        public static readonly PropertyData IsSortNameAscendProperty = RegisterProperty<ConditionsViewModel, bool>(x => x.IsSortNameAscend, true);
		public static readonly PropertyData SearchSelectedIndexProperty = RegisterProperty<ConditionsViewModel, int>(x => x.SearchSelectedIndex);
		public static readonly PropertyData SortPropertyDirectionsProperty = RegisterProperty<ConditionsViewModel, List<SortPropertyDirection>>(x => x.SortPropertyDirections);
        #endregion
    }
}
