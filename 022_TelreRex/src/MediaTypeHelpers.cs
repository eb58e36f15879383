namespace TelreRex.IPCamsDesc
{
    /// <summary>
    /// IPCamMediaTypeHelper.IsAdam, under the name the channel and model descriptions call it.
    /// </summary>
    internal static class AdamMediaTypesHelper
    {
        public static bool IsAdam(IPCamMediaType mediaType) => mediaType.IsAdam();

        public static bool IsCubeFemto(IPCamMediaType mediaType) => mediaType == IPCamMediaType.CubeFemto;
    }

    /// <summary>
    /// Media type values that a channel switches between: ONVIF pull point and automatic ONVIF
    /// connection (IPCamMediaType.OnvifPullPoint and AutoConnectToOnvifCam).
    /// </summary>
    internal static class MediaTypeHelper
    {
        internal enum Value
        {
            OnvifPullPoint = IPCamMediaType.OnvifPullPoint,
            OnvifAuto = IPCamMediaType.AutoConnectToOnvifCam,
        }
    }

    /// <summary>
    /// The kinds of IP PTZ a channel's ptz.ipptz setting names, where they matter to the channel:
    /// none, and the Dorderix protocol, whose PTZ is not an IP PTZ of the camera.
    /// </summary>
    internal enum IpPtzType
    {
        None = 0,
        Dorderix = IPCamMediaType.DORDERIX_VISION_DET_AUDIO,
    }
}
