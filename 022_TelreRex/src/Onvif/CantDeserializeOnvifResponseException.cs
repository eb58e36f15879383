using System;

namespace Onvif
{
    /// <summary>
    /// The SOAP answer did not fit the response type of the operation.
    /// </summary>
    public class CantDeserializeOnvifResponseException : OnvifCameraException
    {
        public CantDeserializeOnvifResponseException(Exception innerException) : base("The camera answer could not be read.", innerException)
        {
        }
    }
}
