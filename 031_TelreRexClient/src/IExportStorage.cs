namespace TelreRex.Client;

/// <summary>
/// A file the client exports settings sections into (ExportStorage).
/// </summary>
public interface IExportStorage
{
    /// <summary>
    /// Starts an empty export named so.
    /// </summary>
    void Initialize(string value);

    void AddData<T>(T value, string sectionName);

    void Save(string path);
}
