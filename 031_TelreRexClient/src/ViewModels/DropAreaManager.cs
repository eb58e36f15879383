using System.Windows;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The drop zones of a workspace's pane: a view marks each zone with DropAreaManager.Target; the
    /// elements inside a zone take its value. An unmarked element is the pane's centre.
    /// </summary>
    public static class DropAreaManager
    {
        public static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached(
            "Target", typeof(DropArea), typeof(DropAreaManager),
            new FrameworkPropertyMetadata(DropArea.Center, FrameworkPropertyMetadataOptions.Inherits));

        public static DropArea GetTarget(DependencyObject element) => (DropArea)element.GetValue(TargetProperty);

        public static void SetTarget(DependencyObject element, DropArea value) => element.SetValue(TargetProperty, value);
    }
}
