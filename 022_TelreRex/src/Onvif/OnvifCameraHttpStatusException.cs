using System;

namespace Onvif
{
    /// <summary>
    /// The camera answered with an HTTP status other than 200 and no SOAP fault.
    /// </summary>
    public class OnvifCameraHttpStatusException : OnvifCameraException
    {
        public OnvifCameraHttpStatusException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
