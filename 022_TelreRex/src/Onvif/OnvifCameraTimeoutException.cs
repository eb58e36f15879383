using System;

namespace Onvif
{
    /// <summary>
    /// No answer came back within the request's time limit.
    /// </summary>
    public class OnvifCameraTimeoutException : OnvifCameraException
    {
        public OnvifCameraTimeoutException() : base("The camera did not answer in time.")
        {
        }
    }
}
