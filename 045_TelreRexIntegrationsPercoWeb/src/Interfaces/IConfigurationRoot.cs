namespace TelreRex.Integrations.PercoWeb.Interfaces;

/// <summary>
/// Marks the settings that are written back, key by key, into the configuration file.
/// </summary>
public interface IConfigurationRoot;
