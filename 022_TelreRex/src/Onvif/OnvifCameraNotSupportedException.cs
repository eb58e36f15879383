using System;

namespace Onvif
{
    /// <summary>
    /// The camera does not offer the requested operation (an ActionNotSupported fault).
    /// </summary>
    public class OnvifCameraNotSupportedException : OnvifCameraException
    {
        public OnvifCameraNotSupportedException(string response) : base(response)
        {
        }
    }
}
