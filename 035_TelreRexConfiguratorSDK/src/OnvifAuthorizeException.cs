/*
 * Exception for a failed ONVIF authorization, with a localized message.
 */
namespace TelreRex.Configurator.SDK
{
    public class OnvifAuthorizeException : System.Exception
    {
        public OnvifAuthorizeException() : base(Localization.OnvifAuthorizeExceptionMessage)
        {
        }
    }
}
