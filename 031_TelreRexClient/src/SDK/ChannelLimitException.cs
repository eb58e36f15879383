namespace TelreRex.Client.SDK;

/// <summary>
/// A request names more channels than the server serves at once; the search that meets it ends quietly.
/// </summary>
public class ChannelLimitException(string message) : Exception(message);
