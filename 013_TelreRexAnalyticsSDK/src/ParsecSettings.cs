namespace TelreRex.Analytics.SDK;

/// <summary>
/// The access-control integration: the service's own listener and the two access-control hosts it
/// talks to.
/// </summary>
public record ParsecSettings(
    bool IsEnabled,
    string Username,
    string Password,
    int ListenPort,
    string ParsecHost,
    int ParsecPort,
    string ParsecUserName,
    string ParsecPassword,
    string ParsecAutoHost,
    int ParsecAutoPort);
