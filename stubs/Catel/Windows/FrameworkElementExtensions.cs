// Stands in for Catel's Catel.Windows.Data extension of a framework element.
using System.Windows;

namespace Catel.Windows.Data;

public static class FrameworkElementExtensions
{
    public static void AddDataContextChangedHandler(this FrameworkElement element, DependencyPropertyChangedEventHandler handler)
        => DataContextChangedHelper.AddDataContextChangedHandler(element, handler);
}
