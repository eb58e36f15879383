/*
 * Converts exceptions from the Onvif library into this SDK's exception types of the same names.
 * The switch tests the source type case by case, and the first matching case wins. It builds the
 * matching SDK exception and passes on the inner exception, status code or message where that
 * constructor takes one; the authorization and timeout cases carry nothing over. Any other
 * OnvifCameraException is returned as the same instance.
 */
using Onvif;

namespace TelreRex.Configurator.SDK
{
    public static class OnvifExceptionsTranslator
    {
        public static System.Exception Translate(OnvifCameraException exception)
        {
            return exception switch
            {
                global::Onvif.CantDeserializeOnvifResponseException cantDeserializeOnvifResponseException =>
                    new CantDeserializeOnvifResponseException(cantDeserializeOnvifResponseException.InnerException!),
                global::Onvif.EmptySoapResponseException emptySoapResponseException =>
                    new EmptySoapResponseException(emptySoapResponseException.Message),
                global::Onvif.OnvifAuthorizeException => new OnvifAuthorizeException(),
                global::Onvif.OnvifCameraHttpStatusException cameraHttpStatusException =>
                    new OnvifCameraHttpStatusException(cameraHttpStatusException.StatusCode,
                        cameraHttpStatusException.Message),
                global::Onvif.OnvifCameraNotSupportedException onvifCameraNotSupportedException =>
                    new OnvifCameraNotSupportedException(onvifCameraNotSupportedException.Message),
                global::Onvif.OnvifCameraProtocolException onvifCameraProtocolException =>
                    new OnvifCameraProtocolException(onvifCameraProtocolException.Message),
                global::Onvif.OnvifCameraTimeoutException => new OnvifCameraTimeoutException(),
                _ => exception
            };
        }
    }
}
