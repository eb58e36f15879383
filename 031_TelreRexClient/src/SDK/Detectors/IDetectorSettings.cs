namespace TelreRex.Client.SDK;

/// <summary>
/// The settings of one detector as the client draws them; the kind of settings is its type.
/// </summary>
public interface IDetectorSettings;
