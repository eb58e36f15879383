using System;

namespace Onvif
{
    /// <summary>
    /// The camera refused the request for want of valid credentials (HTTP 401 or a NotAuthorized fault).
    /// </summary>
    public class OnvifAuthorizeException : OnvifCameraException
    {
        public OnvifAuthorizeException() : base("The camera refused the login.")
        {
        }
    }
}
