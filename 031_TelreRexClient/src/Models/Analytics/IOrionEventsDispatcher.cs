/*
 * Shows or hides a camera's view on a numbered monitor; the ShowCamera event carries the camera
 * Marker.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Analytics
{
    public interface IOrionEventsDispatcher
    {
        event Action<Marker> ShowCamera;

        void ShowViewWithCamera(Marker cameraMarker, int monitorId);

        void HideViewWithCamera(Marker descriptorChannel, int monitorId);
    }
}
