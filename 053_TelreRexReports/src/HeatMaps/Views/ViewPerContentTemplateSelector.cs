using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Reports.HeatMaps.Views;

/// <summary>
/// Gives each content its own new view of ViewType, so that a Catel view builds the view model of
/// the content shown (a reused view would keep the first one's).
/// </summary>
public class ViewPerContentTemplateSelector : DataTemplateSelector
{
    public Type ViewType { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
        => item is null ? null : new DataTemplate { VisualTree = new FrameworkElementFactory(ViewType) };
}
