using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The widget plug-ins that were found, and what each makes (027's WidgetFactory).
/// </summary>
public interface IWidgetFactory
{
    IReadOnlyList<IWidgetPlugin> WidgetPlugins { get; }

    /// <summary>
    /// The view model of the kind of widget; null for a kind no plug-in offers.
    /// </summary>
    Type? GetViewModelType(WidgetDescriptor descriptor);

    Widget CreateWidget(string widgetTag);
}
