namespace TelreRex.Client.SDK;

/// <summary>
/// The settings of the client that all its users share on this computer (the saved sign-in).
/// </summary>
public interface ICommonSettingsStorage : ISettingsStorage;
