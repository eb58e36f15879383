using System;

namespace Onvif
{
    /// <summary>
    /// The camera answered without a SOAP body to read.
    /// </summary>
    public class EmptySoapResponseException : OnvifCameraException
    {
        public EmptySoapResponseException(string response) : base(response)
        {
        }
    }
}
