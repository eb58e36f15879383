using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A check list of event or object types. It works in one of two ways: bound to a filter
    /// (InitializeAllFilters), it offers the given types and writes each check into the filter; or,
    /// over a list of events (RefreshFilters), it offers the types present in the list, new ones
    /// checked, and IsAcceptable tells which events to show. IsAllElements is true when every type
    /// is checked, false when none is, null otherwise; setting it checks or unchecks all. Refresh is
    /// raised after any change of the checks.
    /// </summary>
    public abstract class TypesFilterViewModel : ViewModelBase
    {
        public static readonly PropertyData IsAllElementsProperty =
            RegisterProperty<TypesFilterViewModel, bool?>(x => x.IsAllElements, true);

        private readonly ObservableCollection<SelectableType> _elements = new();
        private IElementFilter _filter;
        private bool _isUpdatingChecks;

        protected TypesFilterViewModel()
        {
            Elements = new ReadOnlyObservableCollection<SelectableType>(_elements);
        }

        public event EventHandler Refresh;

        public ReadOnlyObservableCollection<SelectableType> Elements { get; }

        public bool? IsAllElements
        {
            get => GetValue<bool?>(IsAllElementsProperty);
            set => SetValue(IsAllElementsProperty, value);
        }

        /// <summary>
        /// The name that the list shows for a type.
        /// </summary>
        protected abstract string GetName(Type type);

        public void InitializeAllFilters(IElementFilter filter, IEnumerable<Type> types)
        {
            _filter = filter ?? throw new ArgumentNullException(nameof(filter));
            ClearElements();
            foreach (var type in types)
                AddElement(type, filter.IsNeed(type));

            UpdateIsAllElements();
        }

        /// <summary>
        /// Offers the types present in the events list: new types come checked (unless every type
        /// was unchecked), types no longer present go, and the others keep their checks.
        /// </summary>
        public void RefreshFilters(IEnumerable<Type> typesInCollection)
        {
            var types = typesInCollection.ToList();
            foreach (var element in _elements.Where(x => !types.Contains(x.Element)).ToList())
            {
                element.PropertyChanged -= OnElementPropertyChanged;
                _elements.Remove(element);
            }

            var isChecked = IsAllElements != false || _elements.Count == 0;
            foreach (var type in types.Where(x => _elements.All(e => e.Element != x)))
                AddElement(type, isChecked);

            UpdateIsAllElements();
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether events (or objects) of the type are to be shown. A bound filter decides; in a
        /// list, a type that is not offered (yet) is shown.
        /// </summary>
        public bool IsAcceptable(Type type)
        {
            if (type == null)
                return true;

            if (_filter != null)
                return _filter.IsNeed(type);

            var element = _elements.FirstOrDefault(x => x.Element == type);
            return element == null || element.IsChecked;
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(IsAllElements) && !_isUpdatingChecks && IsAllElements.HasValue)
                SetAllChecks(IsAllElements.Value);
        }

        protected override System.Threading.Tasks.Task CloseAsync()
        {
            ClearElements();
            return base.CloseAsync();
        }

        private void AddElement(Type type, bool isChecked)
        {
            var element = new SelectableType { Element = type, Name = GetName(type), IsChecked = isChecked };
            element.PropertyChanged += OnElementPropertyChanged;
            _elements.Add(element);
        }

        private void ClearElements()
        {
            foreach (var element in _elements)
                element.PropertyChanged -= OnElementPropertyChanged;
            _elements.Clear();
        }

        private void SetAllChecks(bool isChecked)
        {
            _isUpdatingChecks = true;
            try
            {
                foreach (var element in _elements)
                {
                    element.IsChecked = isChecked;
                    ApplyToFilter(element);
                }
            }
            finally
            {
                _isUpdatingChecks = false;
            }

            Refresh?.Invoke(this, EventArgs.Empty);
        }

        private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isUpdatingChecks || e.PropertyName != nameof(SelectableType.IsChecked))
                return;

            ApplyToFilter((SelectableType)sender);
            UpdateIsAllElements();
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyToFilter(SelectableType element)
        {
            if (_filter == null)
                return;

            if (element.IsChecked)
                _filter.Allow(element.Element);
            else
                _filter.Block(element.Element);
        }

        private void UpdateIsAllElements()
        {
            _isUpdatingChecks = true;
            try
            {
                if (_elements.Count == 0 || _elements.All(x => x.IsChecked))
                    IsAllElements = true;
                else if (_elements.All(x => !x.IsChecked))
                    IsAllElements = false;
                else
                    IsAllElements = null;
            }
            finally
            {
                _isUpdatingChecks = false;
            }
        }
    }
}
