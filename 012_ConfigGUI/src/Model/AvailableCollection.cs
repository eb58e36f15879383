/*
 * Provides read-only observable lists that are filled from a source sequence while skipping any
 * item whose key already appears in the list. The base wraps a private ObservableCollection, so
 * outside code only sees its change notifications, and in the base only FillWith and Clear change
 * it. Each subclass supplies the duplicate test by comparing one identifying key. The two
 * checkable variants pass CollectionChanged on as a public Changed event and are torn down with
 * Destroy.
 */
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.CarStorageViewModels;
using ConfigGUI.ViewModel.EditChannelModules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace ConfigGUI.Model
{
	public class AvailableCollection<T> : ReadOnlyObservableCollection<T>
	{
		private readonly Func<IEnumerable<T>, T, bool> _predicate;
		public bool IsFilled { get; private set; }

		/// <summary>
		/// Only a subclass can supply the predicate; it receives the current items and a candidate,
		/// and returns true to add the candidate.
		/// </summary>
		protected AvailableCollection(Func<IEnumerable<T>, T, bool> predicate)
			: base(new ObservableCollection<T>())
		{
			_predicate = predicate;
		}

		public void FillWith(IEnumerable<T> items)
		{
			FillWith(items, _predicate);
		}

		/// <summary>
		/// Appends without clearing, so a second call keeps earlier items. The predicate sees items
		/// added earlier in this same loop, so source IDs 3, 3, 5 give 3 and 5. IsFilled becomes
		/// true even for an empty source.
		/// </summary>
		public void FillWith(IEnumerable<T> items, Func<IEnumerable<T>, T, bool> predicate)
		{
			IsFilled = true;
			foreach (var item in items)
			{
				if (predicate(Items, item)) Items.Add(item);
			}
		}

		/// <summary>
		/// Resets IsFilled so callers can tell the list needs filling again.
		/// </summary>
		public void Clear()
		{
			IsFilled = false;
			Items.Clear();
		}
	}

	public class EventTriggerSettingsCollection : AvailableCollection<IAnalyticsEventTriggerSettings>
	{
		/// <summary>
		/// Duplicates are judged by Index alone, so two settings with equal Index count as one.
		/// </summary>
		public EventTriggerSettingsCollection()
			: base((items, setting)
				=> items.All(x => x.Index != setting.Index))
		{			
		}		
	}

	public class AvailableCarGroupsVM : AvailableCollection<CarGroupVM>
	{
		public AvailableCarGroupsVM()
			: base((items, carGroupVm)
				=> items.All(x => x.ID != carGroupVm.ID))
		{
		}
	}

	public class AvailableCountiesVM : AvailableCollection<CountryVM>
	{
		public AvailableCountiesVM()
			: base((items, countryVm)
				=> items.All(x => x.TwoAlphaName != countryVm.TwoAlphaName))
		{
		}
	}

	public sealed class CheckableCarGroupsVM : AvailableCollection<CheckableCarGroup>
	{
		public event NotifyCollectionChangedEventHandler? Changed;
		public CheckableCarGroupsVM()
			: base((items, checkableGroup)
				=> items.All(x => x.CarGroup.ID != checkableGroup.CarGroup.ID))
		{
			// Subscribes to its own notifications so that Changed mirrors every add and clear.
			CollectionChanged += OnChanged;
		}

		private void OnChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			Changed?.Invoke(sender, e);
		}

		/// <summary>
		/// Unhooks before clearing, so this clear raises no Changed event; IsFilled is left as it
		/// was.
		/// </summary>
		public void Destroy()
		{
			CollectionChanged -= OnChanged;
			Items.Clear();
		}
	}


	public sealed class CheckablePersonGroupsVM : AvailableCollection<CheckablePersonGroup>
	{
		public event NotifyCollectionChangedEventHandler? Changed;
		public CheckablePersonGroupsVM()
			: base((items, checkableGroup)
				=> items.All(x => x.PersonGroup.Id != checkableGroup.PersonGroup.Id))
		{
			CollectionChanged += OnChanged;
		}

		private void OnChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			Changed?.Invoke(sender, e);
		}

		public void Destroy()
		{
			CollectionChanged -= OnChanged;
			Items.Clear();
		}
	}


	public class AvailablePersonGroupsVM : AvailableCollection<PersonGroupListVM>
	{
		public AvailablePersonGroupsVM()
			: base((items, personVm)
				=> items.All(x => x.Id != personVm.Id))
		{
		}
	}

	public class AvailablePersonsVM : AvailableCollection<PersonDataVM>
	{
		public AvailablePersonsVM()
			: base((items, personVm)
				=> items.All(x => x.ID != personVm.ID))
		{
		}
	}
}
