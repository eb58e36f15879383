namespace TelreRex.Client.SDK;

public static class AppEventsLogExtensions
{
    /// <summary>
    /// An error of the marker's source with its exception (the form the integrations call, naming
    /// the exception ex).
    /// </summary>
    public static void Error(this IAppEventsLog log, Marker marker, string message, Exception ex)
        => log.Error(marker, message, TypeOfEventMessage.FromServer, ex);
}
