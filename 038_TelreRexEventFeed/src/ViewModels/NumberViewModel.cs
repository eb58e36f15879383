/*
 * Serves as the abstract base for number event feeds, adding two move direction collections whose
 * protected setters let subclasses supply them. The constructor passes every service to
 * TextEventFeedViewModel and then checks and stores the event feed again.
 */
using System;
using System.Collections.ObjectModel;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.Common.ViewModels;

namespace TelreRex.EventFeed.ViewModels;

public abstract class NumberViewModel<TNumberEvent> : TextEventFeedViewModel<TNumberEvent>
    where TNumberEvent : NumberEventViewModel
{
    public ObservableCollection<MoveDirection> AvailableMoveDirections { get; protected set; }
    
    public ObservableCollection<MoveDirection> CertainMoveDirections { get; protected set; }
    
    protected NumberViewModel(
        IEventFeed eventFeed, 
        IViewModelFactory viewModelFactory,
        IDialogService dialogService,
        IAppOptions appOptions,
        IAnalyticsLinkService analyticsLinkService,
        IAnalyticsEventsFactory analyticsEventsFactory,
        IEventsOnMapFactory eventsOnMapFactory
    ) : base(eventFeed, viewModelFactory, dialogService, appOptions, analyticsLinkService, analyticsEventsFactory, eventsOnMapFactory)
    {
        // A null feed throws ArgumentNullException here, even though the base has already received
        // it.
        EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));
    }
}
