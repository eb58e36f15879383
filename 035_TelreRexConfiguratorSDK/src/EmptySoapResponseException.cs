/*
 * Exception for an empty SOAP response, carrying the localized message for that case.
 */
namespace TelreRex.Configurator.SDK
{
    public class EmptySoapResponseException : System.Exception
    {
        public EmptySoapResponseException(string response) : base(BuildMessage(response))
        {
        }
        
        private static string BuildMessage(string response)
        {
            return Localization.EmptySoapResponseExceptionMessage;
        }
    }
}
