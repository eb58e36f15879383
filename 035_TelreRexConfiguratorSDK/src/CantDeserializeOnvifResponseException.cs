/*
 * Exception for an ONVIF camera response that could not be deserialized, carrying a localized
 * message.
 */
namespace TelreRex.Configurator.SDK
{
    public class CantDeserializeOnvifResponseException : System.Exception
    {
        public CantDeserializeOnvifResponseException(System.Exception innerException) : base(Localization.CantDeserializeOnvifResponseExceptionMessage)
        {
        }
    }
}
