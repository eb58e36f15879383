/*
 * Exception for an ONVIF camera protocol error, carrying a localized message.
 */
namespace TelreRex.Configurator.SDK
{
    public class OnvifCameraProtocolException : System.Exception
    {
        public OnvifCameraProtocolException(string message) : base(Localization.OnvifCameraProtocolExceptionMessage)
        {
        }
    }
}
