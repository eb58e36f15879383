namespace TelreRex.Client.SDK;

/// <summary>
/// The settings of the signed-in user.
/// </summary>
public interface IUserSettingsStorage : ISettingsStorage;
