namespace TelreRex.Client;

/// <summary>
/// How a report is saved: its name, the file extension and the title of its background task.
/// </summary>
public interface IReportProperties
{
    string Name { get; }

    string ExportTitle { get; }

    string Extension { get; }
}
