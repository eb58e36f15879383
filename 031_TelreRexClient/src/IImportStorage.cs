namespace TelreRex.Client;

/// <summary>
/// A file of exported settings sections that the client imports (ImportStorage).
/// </summary>
public interface IImportStorage
{
    /// <summary>
    /// Reads the file at this path.
    /// </summary>
    void Initialize(string value);

    T GetData<T>(string sectionName);
}
