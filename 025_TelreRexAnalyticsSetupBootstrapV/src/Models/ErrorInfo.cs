namespace TelreRex.Analytics.SetupBootstrap.Models
{
    /// <summary>
    /// The last error that the engine reported; its message is empty when it reported none.
    /// </summary>
    public class ErrorInfo
    {
        public ErrorInfo(string? errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string? ErrorMessage { get; }
    }
}
