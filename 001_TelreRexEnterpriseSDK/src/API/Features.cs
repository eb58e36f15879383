namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Optional services that a server offers, as <see cref="StatusApi.GetFeatures"/> lists them.
/// </summary>
public enum Features
{
    /// <summary>
    /// Alarm events are handled through <see cref="EventsHandlingHub"/>.
    /// </summary>
    Events,

    /// <summary>
    /// Channels are reserved on backup servers (<see cref="ChannelsReservingApi"/>).
    /// </summary>
    ChannelsReserving
}
