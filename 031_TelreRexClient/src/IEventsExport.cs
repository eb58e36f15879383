using TelreRex.UICommon;

namespace TelreRex.Client;

/// <summary>
/// Events written to a report file (EventsExport and the reports' own exports).
/// </summary>
public interface IEventsExport
{
    Task SaveAsync(string filePath, CancellationToken cancellationToken, ImageFileFormat imageFormat);
}
