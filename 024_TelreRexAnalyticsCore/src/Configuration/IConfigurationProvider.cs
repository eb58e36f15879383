using System;

namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// Read-only view of server information and configuration, each paired with its own change event.
/// </summary>
public interface IConfigurationProvider
{
    ServerInformation ServerInformation { get; }
    event EventHandler ServerInformationChanged;

    ServerConfig CurrentConfiguration { get; }
    event EventHandler CurrentConfigurationChanged;

}
