/*
 * Marshals camera-show requests onto the Catel dispatcher thread and raises ShowCamera there with
 * the camera marker.
 */
using System;
using Catel.Services;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics;

public class OrionEventsDispatcher : IOrionEventsDispatcher
{
    private readonly IDispatcherService _dispatcherService;

    public event Action<Marker> ShowCamera;

    public OrionEventsDispatcher(IDispatcherService dispatcherService)
    {
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
    }

    public void ShowViewWithCamera(Marker cameraMarker, int monitorId)
    {
        // BeginInvokeIfRequired runs the call at once when already on the dispatcher thread and
        // queues it otherwise, so a background caller may return before subscribers run.
        _dispatcherService.BeginInvokeIfRequired(new Action<Marker, int>(ShowViewWithCameraInternal), cameraMarker, monitorId);
    }

    private void ShowViewWithCameraInternal(Marker cameraMarker, int monitorId)
    {
        ShowCamera?.Invoke(cameraMarker);
    }

    public void HideViewWithCamera(Marker cameraMarker, int monitorId)
    {
    }
}
