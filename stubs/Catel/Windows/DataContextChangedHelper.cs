// Stands in for Catel's Catel.Windows.DataContextChangedHelper.
using System.Windows;

namespace Catel.Windows;

public static class DataContextChangedHelper
{
    public static void AddDataContextChangedHandler(FrameworkElement element, DependencyPropertyChangedEventHandler handler)
        => element.DataContextChanged += handler;
}
