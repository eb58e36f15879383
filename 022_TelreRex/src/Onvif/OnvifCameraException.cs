using System;

namespace Onvif
{
    /// <summary>
    /// Base of the errors met while talking to an ONVIF camera; callers catch this one type.
    /// </summary>
    public class OnvifCameraException : Exception
    {
        public OnvifCameraException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
