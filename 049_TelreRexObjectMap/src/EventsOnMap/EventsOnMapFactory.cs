/*
 * Builds the events-on-map view models through the injected view model factory and reports whether
 * any map exists to show them on. The constructor subscribes to the map provider's Maps
 * collection, so Maps must implement INotifyCollectionChanged. Every collection change re-runs the
 * count check, and IsAvailableChanged is raised only when the result flips. Dispose removes that
 * subscription.
 */
namespace TelreRex.ObjectMap.EventsOnMap;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.ViewModels;
using TelreRex.ObjectMap.ViewModels;

public class EventsOnMapFactory : IEventsOnMapFactory, IDisposable
{
    public event EventHandler IsAvailableChanged;

    private IViewModelFactory ViewModelFactory
    {
        get;
    }

    private IObjectMapProvider ObjectMapProvider
    {
        get;
    }

    public bool IsAvailable
    {
        get;
        private set;
    }

    public EventsOnMapFactory(IViewModelFactory viewModelFactory, IObjectMapProvider objectMapProvider)
    {
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException("viewModelFactory");
        ObjectMapProvider = objectMapProvider ?? throw new ArgumentNullException("objectMapProvider");
        ((INotifyCollectionChanged)ObjectMapProvider.Maps).CollectionChanged += OnCollectionChanged;
        // The initial value is taken after subscribing, so any later change to Maps goes through
        // OnCollectionChanged.
        IsAvailable = CanCreate();
        IsAvailableChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        bool isAvailable = CanCreate();
        // Only a transition raises the event: going from one map to two leaves IsAvailable true
        // and stays silent, while removing the last map turns it false and notifies.
        if (IsAvailable != isAvailable)
        {
            IsAvailable = isAvailable;
            IsAvailableChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public ViewModelBase Create(IEnumerable<AnalyticsEventViewModel> events)
    {
        // The events are handed to the view model through its ConstructorArgs and are not read
        // here.
        return ViewModelFactory.CreateViewModel<EventsOnMapViewModel>(new EventsOnMapViewModel.ConstructorArgs(events));
    }

    public ViewModelBase CreateDialog(IEnumerable<AnalyticsEventViewModel> events, Action closeAction)
    {
        return ViewModelFactory.CreateViewModel<EventsOnMapDialogViewModel>(new EventsOnMapDialogViewModel.ConstructorArgs(events, closeAction));
    }

    private bool CanCreate()
    {
        // An empty map list makes creation unavailable; one or more maps is enough.
        return ObjectMapProvider.Maps.Count > 0;
    }

    /// <summary>
    /// Without this, the Maps collection keeps a reference to this factory through the handler and
    /// keeps calling it.
    /// </summary>
    public void Dispose()
    {
        ((INotifyCollectionChanged)ObjectMapProvider.Maps).CollectionChanged -= OnCollectionChanged;
    }
}
