/*
 * Exception for an HTTP error from an ONVIF camera; the localized template receives the status
 * code and message.
 */
namespace TelreRex.Configurator.SDK
{
    public class OnvifCameraHttpStatusException : System.Exception
    {
        public OnvifCameraHttpStatusException(int statusCode, string message) : base(string.Format(
            Localization.OnvifCameraHttpStatusExceptionMessage,
            statusCode, message))
        {
        }
    }
}
