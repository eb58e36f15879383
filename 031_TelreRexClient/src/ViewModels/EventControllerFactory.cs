/*
 * Maps each preview mode to its controller: image-only for event view, realtime player for live
 * view, and archive player for archive view. Each controller is built with this factory's view
 * model factory.
 */
using System;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public class EventControllerFactory
    {
        private IViewModelFactory ViewModelFactory { get; }

        public EventControllerFactory(IViewModelFactory viewModelFactory)
        {
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        public EventController Create(AnalyticsEventViewModel analyticsEvent, EventPreviewMode eventMode)
        {
            // Unknown modes throw ArgumentOutOfRangeException, matching the mode check in
            // EventContext.
            return eventMode switch
            {
                EventPreviewMode.EventView => new OnlyImageEventController(analyticsEvent, ViewModelFactory),
                EventPreviewMode.LiveView => new RealtimeEventController(analyticsEvent, ViewModelFactory),
                EventPreviewMode.ArchiveView => new ArchiveEventController(analyticsEvent, ViewModelFactory),
                _ => throw new ArgumentOutOfRangeException(nameof(eventMode), eventMode, null),
            };
        }
    }
}
