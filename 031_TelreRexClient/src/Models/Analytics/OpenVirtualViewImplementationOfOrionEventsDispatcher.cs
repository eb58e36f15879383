/*
 * Opens and closes virtual views that show a camera on a numbered monitor, keeping at most one
 * tracked view per monitor. Both public calls are handed to the dispatcher, so the internal
 * methods and the list of opened views are reached through the dispatcher thread rather than a
 * lock. Showing first closes whatever view the monitor already has, then resolves the marker to an
 * enabled channel and asks the views service to show it. Each opened view's disposable is stored
 * so a later show or hide on that monitor can close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.Services;
using JetBrains.Annotations;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics
{
    [UsedImplicitly]
    public class OpenVirtualViewImplementationOfOrionEventsDispatcher : IOrionEventsDispatcher
    {
        private readonly IChannelsProvider _channelsProvider;
        private readonly IVirtualViewsService _virtualViewsService;
        private readonly IDispatcherService _dispatcherService;

        /// <summary>
        /// Handlers added here are dropped, so subscribers are never called through this event.
        /// </summary>
        public event Action<Marker> ShowCamera
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Pairs the marker and monitor a view was opened for with the disposable that closes it.
        /// </summary>
        private class ViewDescriptor
        {
            public Marker Marker { get; }
            public int Monitor { get; }
            public IDisposable Lifetime { get; }

            public ViewDescriptor(Marker marker, int monitor, IDisposable lifetime)
            {
                Marker = marker;
                Monitor = monitor;
                Lifetime = lifetime;
            }
        }

        private readonly List<ViewDescriptor> _openedViews = new List<ViewDescriptor>();

        public OpenVirtualViewImplementationOfOrionEventsDispatcher(IChannelsProvider channelsProvider,
                                                                    IVirtualViewsService virtualViewsService,
                                                                    IDispatcherService dispatcherService)
        {
            _virtualViewsService = virtualViewsService ?? throw new ArgumentNullException(nameof(virtualViewsService));
            _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            _channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
        }

        public void ShowViewWithCamera(Marker cameraMarker, int monitorId)
        {
            // BeginInvokeIfRequired runs the work at once when already on the dispatcher thread
            // and queues it otherwise, so this call may return before the view is shown.
            _dispatcherService.BeginInvokeIfRequired(new Action<Marker, int>(ShowViewWithCameraInternal),
                                                     cameraMarker, monitorId);
        }

        private void ShowViewWithCameraInternal(Marker cameraMarker, int monitorId)
        {
            // The old view is removed before any lookup, so if the channel is not found or cannot
            // be shown the monitor is left with no view.
            var existing = _openedViews.FirstOrDefault(view => view.Monitor == monitorId);
            if (existing != null)
            {
                // Removing before Dispose means the descriptor is gone from the list even if
                // Dispose throws.
                _openedViews.Remove(existing);
                existing.Lifetime.Dispose();
            }

            var channel = _channelsProvider.FindEnabledChannel(cameraMarker);
            if (channel == null)
                return;

            if (!_virtualViewsService.TryShowChannel(channel, monitorId, out var disposable))
                return;

            // Only views that were actually shown are recorded.
            _openedViews.Add(new ViewDescriptor(cameraMarker, monitorId, disposable));
        }

        public void HideViewWithCamera(Marker cameraMarker, int monitorId)
        {
            _dispatcherService.BeginInvokeIfRequired(new Action<Marker, int>(HideViewWithCameraInternal),
                                                     cameraMarker, monitorId);
        }

        private void HideViewWithCameraInternal(Marker cameraMarker, int monitorId)
        {
            // Both marker and monitor must match: if camera A on monitor 2 has since been replaced
            // by camera B, hiding A on monitor 2 does nothing and B stays open.
            var existing = _openedViews.FirstOrDefault(view => view.Marker == cameraMarker && view.Monitor == monitorId);
            if (existing != null)
            {
                _openedViews.Remove(existing);
                existing.Lifetime.Dispose();
            }
        }
    }
}
