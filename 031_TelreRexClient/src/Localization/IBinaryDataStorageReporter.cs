namespace TelreRex.Client.Localization;

/// <summary>
/// Failures of the store of a settings file's binary data.
/// </summary>
public interface IBinaryDataStorageReporter
{
    /// <summary>
    /// A section names binary data the store does not hold.
    /// </summary>
    void InconsistentStateError(string id);

    void StreamReadError(string entryFullName, Exception exception);

    void StreamWriteError(string entryName, Exception exception);
}
