/*
 * Builds one instance of each type that AssemblyHelper reports as implementing IWidgetPlugin, then
 * indexes the instances by descriptor tag so a tag resolves to a view model type or a new widget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Services;

internal class WidgetFactory : IWidgetFactory
{
    private IReadOnlyDictionary<string, IWidgetPlugin> TagToWidgetPlugin { get; }
    public IReadOnlyList<IWidgetPlugin> WidgetPlugins { get; }

    public WidgetFactory()
    {
        var widgetPlugins = AssemblyHelper.GetAllImplementingInterface<IWidgetPlugin>()
            .Select(CreateWidgetPlugin);

        // Higher Priority comes first, and ties are ordered by descriptor name.
        WidgetPlugins = widgetPlugins.OrderByDescending(p => p.Priority).ThenBy(p => p.Descriptor.Name).ToArray();

        // ToDictionary throws on a repeated tag, so two plugins sharing a tag make construction
        // fail.
        TagToWidgetPlugin = WidgetPlugins.ToDictionary(p => p.Descriptor.Tag, p => p);
    }

    private static IWidgetPlugin CreateWidgetPlugin(Type type)
    {
        // Activator needs a public parameterless constructor on each plugin type.
        return (IWidgetPlugin)Activator.CreateInstance(type)!;
    }

    public Type? GetViewModelType(WidgetDescriptor descriptor)
    {
        if (descriptor is null)
        {
            throw new ArgumentNullException(nameof(descriptor));
        }

        // An unknown tag leaves widgetPlugin null, so the method returns null instead of throwing.
        TagToWidgetPlugin.TryGetValue(descriptor.Tag, out var widgetPlugin);

        if (widgetPlugin is null)
        {
            return null;
        }

        return widgetPlugin.PluginViewModelType;
    }

    public Widget CreateWidget(string widgetTag)
    {
        if (widgetTag is null)
        {
            throw new ArgumentNullException(nameof(widgetTag));
        }

        TagToWidgetPlugin.TryGetValue(widgetTag, out var widgetPlugin);

        // Unlike GetViewModelType, an unknown tag here throws.
        var descriptor = widgetPlugin?.Descriptor ??
                         throw new ArgumentException("Widget tag is unknown!", nameof(widgetTag));

        return descriptor.CreateWidget();
    }
}
