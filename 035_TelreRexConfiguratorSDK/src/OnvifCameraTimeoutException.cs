/*
 * Exception for an ONVIF camera timeout; it sets no message of its own.
 */
namespace TelreRex.Configurator.SDK
{
    public class OnvifCameraTimeoutException : System.Exception
    {
        public OnvifCameraTimeoutException() { }
    }
}
