namespace TelreRex.Client.SDK;

/// <summary>
/// The settings of the client that the administrator keeps for the whole computer (local security).
/// </summary>
public interface ISystemSettingsStorage : ISettingsStorage;
