using System;

namespace Onvif
{
    /// <summary>
    /// The camera answered with a SOAP fault, or with data that breaks the protocol.
    /// </summary>
    public class OnvifCameraProtocolException : OnvifCameraException
    {
        public OnvifCameraProtocolException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
