using System.Windows;
using Catel.Windows.Controls;

namespace TelreRex.ObjectMap.Views;

/// <summary>
/// Логика взаимодействия для EventsOnMapView.xaml
/// </summary>
public partial class EventsOnMapView : UserControl
{
    /// <summary>
    /// Derives from the Catel UserControl, so the view takes part in Catel's view-model wiring
    /// rather than the plain WPF base.
    /// </summary>
    public EventsOnMapView()
    {
        InitializeComponent();
    }
}
