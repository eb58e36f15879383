/*
 * Chooses a WPF data template for a permissions item by its runtime type, mapping server, log and
 * channel permission objects to the three settable templates and anything else to a shared blank
 * template.
 */
using TelreRex.Configurator.SDK.Models.Servers;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Configurator.Views;

public class PermissionTemplateSelector : DataTemplateSelector
{
    public DataTemplate ServerTemplate { get; set; } = null!;
    public DataTemplate ChannelTemplate { get; set; } = null!;
    public DataTemplate LogTemplate { get; set; } = null!;

    /// <summary>
    /// Shared fallback so SelectTemplate never returns null, even for a null item or an
    /// unrecognised type.
    /// </summary>
    static readonly DataTemplate EmptyTemplate = new DataTemplate();

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        return SelectTemplateInternal(item)
            ?? EmptyTemplate;
    }

    private DataTemplate? SelectTemplateInternal(object item)
    {
        // A null item matches none of the type patterns and falls through to the discard arm.
        return item switch
        {
            ServerPermissions => ServerTemplate,
            LogPermissions => LogTemplate,
            ChannelPermissions => ChannelTemplate,
            _ => null,
        };
    }
}
