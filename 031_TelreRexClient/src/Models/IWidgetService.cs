using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The kinds of widget the loaded plug-ins offer (WidgetService).
/// </summary>
public interface IWidgetService
{
    IReadOnlyList<WidgetDescriptor> AvailableWidgets { get; }
}
