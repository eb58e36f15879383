namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// Where the event database is: a connection string of the database that the repositories use.
/// </summary>
public class StorageConnectionConfiguration
{
    public string ConnectionString { get; set; }
}
