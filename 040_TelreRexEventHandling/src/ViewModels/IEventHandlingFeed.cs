/*
 * Contract for the feed shared by the event-handling view models. It holds the live and history
 * event lists, their count and image-size settings, the accept service and an error list whose
 * SyncRoot the live view model locks on. The widget initializes it with the widget before use and
 * disposes it on close.
 */
using System;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon.Collections;

namespace TelreRex.EventHandling.ViewModels;

public interface IEventHandlingFeed : IDisposable
{
    EventHandlingWidget        Widget                { get; }
    EnterpriseEventsListCollectionBase Events                { get; }
    EnterpriseEventsListCollectionBase HistoryEvents         { get; }
    int                                MaxEventCount         { get; set; }
    int                                MaxHistoryEventCount  { get; set; }
    int                                EventImageSize        { get; set; }
    int                                HistoryEventImageSize { get; set; }
    IEventAcceptService                EventAcceptService    { get; }
    bool                               AcceptServiceAvailable { get; }

    ReadOnlySyncObservableCollection<string> Errors { get; }

    Task InitializeAsync(EventHandlingWidget widget);

    void SaveEvent(EnterpriseEventViewModel ev);
    void LoadNextEvents();
}
