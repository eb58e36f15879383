namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// The storage section of the server settings: where events are stored and how long they are kept.
/// </summary>
public class StorageConfiguration
{
    public StorageConnectionConfiguration Connection { get; set; } = new StorageConnectionConfiguration();

    public StorageStoreConfiguration Store { get; set; } = new StorageStoreConfiguration();
}
