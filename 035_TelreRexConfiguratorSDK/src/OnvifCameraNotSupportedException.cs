/*
 * Exception for an ONVIF camera that does not support a request; its message is the localized text
 * for that case.
 */
namespace TelreRex.Configurator.SDK
{
    public class OnvifCameraNotSupportedException : System.Exception
    {
        public OnvifCameraNotSupportedException(string response) : base(BuildMessage(response))
        {
        }
        
        private static string BuildMessage(string response)
        {
            return Localization.OnvifCameraNotSupportedExceptionMessage;
        }
    }
}
